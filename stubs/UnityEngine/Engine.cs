// Stand-in for Unity's frame loop and statics (Time, Input, Screen, Debug, Application, GUI):
// only what the game calls. Not Unity; the host sets Input and calls Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject> ();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();
		static List<(IEnumerator routine, float at)> routines = new List<(IEnumerator, float)> ();

		public static void Reset () {
			objects.Clear ();
			started.Clear ();
			routines.Clear ();
			Time.time = 0;
			Input.axes.Clear ();
			Input.mouseHeld = Input.mouseDown = Application.quitCalled = false;
			Input.acceleration = new Vector3 (0, -1, 0);
			Debug.last = null;
		}

		// One frame in Unity's order: Start, FixedUpdate, physics and its messages, Update, coroutines, OnGUI.
		public static void Frame () {
			foreach (MonoBehaviour b in live<MonoBehaviour> ().Where (started.Add)) {
				Call (b, "Start");
			}
			// FixedUpdate runs exactly once a frame with the same 0.02 step. In Unity deltaTime
			// varies, and FixedUpdate may run zero or several times a frame.
			Call (live<MonoBehaviour> (), "FixedUpdate");
			foreach (Rigidbody body in live<Rigidbody> ()) {
				body.Step (Time.deltaTime);
				// A contact is only the body's origin point lying inside a box, and only the
				// body's own scripts get the message. Unity tests the collider shapes and tells
				// both objects.
				foreach (BoxCollider box in live<BoxCollider> ().Where (c => c.gameObject != body.gameObject)) {
					if (!box.Contains (body.transform.position)) {
						body.touching.Remove (box);
					} else if (body.touching.Add (box)) {
						object message = box.isTrigger ? box : new Collision { gameObject = box.gameObject };
						Call (body.gameObject.components.OfType<MonoBehaviour> ().ToList (), box.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter", message);
					}
				}
			}
			Call (live<MonoBehaviour> (), "Update");
			foreach (var due in routines.Where (r => r.at <= Time.time).ToList ()) {
				routines.Remove (due);
				Resume (due.routine);
			}
			GUI.shown.Clear ();
			Call (live<MonoBehaviour> (), "OnGUI");
			Time.time += Time.deltaTime;
		}

		internal static void Resume (IEnumerator routine) {
			if (routine.MoveNext ()) {
				routines.Add ((routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
			}
		}

		/// <summary>
		/// Only an object's own activeSelf counts. A child of an inactive object still runs here,
		/// unlike Unity.
		/// </summary>
		static List<T> live<T> () { return objects.Where (o => o.activeSelf).SelectMany (o => o.components.OfType<T> ()).ToList (); }

		static void Call (IEnumerable<MonoBehaviour> behaviours, string method, params object[] args) {
			foreach (MonoBehaviour b in behaviours) {
				Call (b, method, args);
			}
		}

		static void Call (MonoBehaviour b, string method, params object[] args) {
			MethodInfo m = b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke (b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters ().Length == 0 ? null : args, null);
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public static class Time {
		public static float deltaTime = 0.02f, time;
	}

	public static class Screen {
		public static int width = 800, height = 600;
	}

	public static class Input {
		public static Dictionary<string, float> axes = new Dictionary<string, float> ();
		public static Vector3 mousePosition, acceleration;
		public static bool mouseHeld, mouseDown;
		public static float GetAxis (string name) { return axes.GetValueOrDefault (name); }
		public static bool GetMouseButton (int button) { return mouseHeld; }
		public static bool GetMouseButtonDown (int button) { return mouseDown; }
	}

	public static class Debug {
		internal static string last;
		// A line repeated frame after frame is printed once, as the console's collapse does.
		public static void Log (object message) {
			if (message.ToString () != last) {
				Console.WriteLine (last = message.ToString ());
			}
		}
	}

	public static class Application {
		public static bool quitCalled;
		public static string dataPath = AppContext.BaseDirectory;
		static string dataFolder = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "rally");
		public static string persistentDataPath {
			get { return Directory.CreateDirectory (dataFolder).FullName; }
			set { dataFolder = value; }
		}
		public static void Quit () { quitCalled = true; }
	}

	// Controls drawn this frame are kept in shown; a tap inside one presses it. Rects start top left.
	public static class GUI {
		public static List<(string text, Rect rect)> shown = new List<(string, Rect)> ();
		static bool tapped (Rect r) { return Input.mouseDown && r.Contains (new Vector3 (Input.mousePosition.x, Screen.height - Input.mousePosition.y)); }
		public static bool Button (Rect r, string text) {
			shown.Add ((text, r));
			return tapped (r);
		}
		public static bool Toggle (Rect r, bool value, string text) {
			shown.Add ((text + (value ? " [on]" : " [off]"), r));
			return tapped (r) != value;
		}
	}
}
