// Stand-in for Unity's objects and components: only the members the game calls. Not Unity: no
// renderer, no PhysX.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;
		bool destroyed;
		public static implicit operator bool (Object o) { return (object)o != null && !o.destroyed; }
		/// <summary>
		/// Destroy takes effect at once, unlike Unity, which waits until the end of the update
		/// loop. A destroyed object's children stay registered in Engine.objects, and a destroyed
		/// component stays in its object's list.
		/// </summary>
		public static void Destroy (Object o) {
			o.destroyed = true;
			if (o is GameObject g) {
				Engine.objects.Remove (g);
				g.transform.parent = null;
			}
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public bool activeSelf = true;
		public Transform transform;
		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}
		public T AddComponent<T> () where T : Component, new () {
			T c = new T { gameObject = this, name = name };
			components.Add (c);
			return c;
		}
		public T GetComponent<T> () where T : Component { return components.OfType<T> ().FirstOrDefault (); }
		public void SetActive (bool value) { activeSelf = value; }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
	}

	public class MonoBehaviour : Component {
		public void StartCoroutine (IEnumerator routine) { Engine.Resume (routine); }
	}

	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		Transform parentTransform;
		List<Transform> children = new List<Transform> ();
		// Setting the parent keeps the local values, so a child placed after it sits relative to it.
		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}
		public Vector3 position {
			get { return parent ? parent.rotation * localPosition + parent.position : localPosition; }
			set { localPosition = parent ? Quaternion.Inverse (parent.rotation) * (value - parent.position) : value; }
		}
		public Quaternion rotation {
			get { return parent ? parent.rotation * localRotation : localRotation; }
			set { localRotation = parent ? Quaternion.Inverse (parent.rotation) * value : value; }
		}
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public void LookAt (Transform target) { rotation = Quaternion.LookRotation (target.position - position); }
		public Vector3 InverseTransformPoint (Vector3 p) { return Quaternion.Inverse (rotation) * (p - position); }
		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }
	}

	public class Rigidbody : Component {
		public float mass = 1, drag;
		public Vector3 velocity, centerOfMass;
		internal HashSet<Collider> touching = new HashSet<Collider> ();
		/// <summary>
		/// The position is ignored, so no torque is produced. Unity turns the body when the force
		/// is off centre.
		/// </summary>
		public void AddForceAtPosition (Vector3 force, Vector3 position) { velocity += force * (Time.deltaTime / mass); }
		// Wheel torques push the body along its forward axis, brakes slow it to a stop, the steer
		// angle turns it about a 2.5 wheelbase, and the wheels' rpm follow the speed.
		internal void Step (float dt) {
			// Unlike Unity's physics, there is no gravity and no sideways slip. The velocity is
			// rebuilt along the body's forward axis each step, so any velocity set off that axis
			// is lost.
			List<WheelCollider> wheels = transform.Cast<Transform> ().Select (t => t.GetComponent<WheelCollider> ()).Where (w => w).ToList ();
			float speed = Vector3.Dot (velocity, transform.forward), push = 0, brake = 0, steer = 0;
			foreach (WheelCollider w in wheels) {
				push += w.motorTorque / w.radius;
				brake += w.brakeTorque / w.radius;
				if (Mathf.Abs (w.steerAngle) > Mathf.Abs (steer)) {
					steer = w.steerAngle;
				}
			}
			speed += push / mass * dt;
			float stop = brake / mass * dt;
			speed = Mathf.Abs (speed) <= stop ? 0 : (speed - Mathf.Sign (speed) * stop) * (1 - drag * dt);
			transform.rotation = Quaternion.AngleAxis (speed * dt * Mathf.Tan (steer * Mathf.Deg2Rad) / 2.5f * Mathf.Rad2Deg, Vector3.up) * transform.rotation;
			velocity = transform.forward * speed;
			transform.position += velocity * dt;
			foreach (WheelCollider w in wheels) {
				w.rpm = speed / (2 * Mathf.PI * w.radius) * 60;
			}
		}
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3 (1, 1, 1);
		internal bool Contains (Vector3 p) {
			Vector3 l = transform.InverseTransformPoint (p);
			return Mathf.Abs (l.x) <= size.x / 2 && Mathf.Abs (l.y) <= size.y / 2 && Mathf.Abs (l.z) <= size.z / 2;
		}
	}

	public struct WheelHit {
		public Vector3 point;
	}

	public class WheelCollider : Collider {
		public float radius = 0.5f, suspensionDistance = 0.3f, rpm, motorTorque, brakeTorque, steerAngle;
		// The ground is flat and always under the wheel, half way down its suspension.
		public bool GetGroundHit (out WheelHit hit) {
			hit = new WheelHit { point = transform.position - transform.up * (radius + suspensionDistance / 2) };
			return true;
		}
	}

	public class Collision {
		public GameObject gameObject;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public float pitch = 1;
		public void PlayOneShot (AudioClip clip) { Console.WriteLine ("SOUND " + clip.name); }
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class Material {
		public Color color = Color.white;
	}

	// Screen rect: the transform's viewport position times the screen size, plus pixelInset.
	public class GUITexture : Component {
		public Rect pixelInset;
		public Rect GetScreenRect () {
			Vector3 p = transform.position;
			return new Rect (p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public class GUIText : Component {
		public string text = string.Empty;
		public int fontSize = 32;
		public Material material = new Material ();
	}
}
