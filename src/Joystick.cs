using UnityEngine;

/// <summary>
/// On-screen stick: position is -1..1 on each axis from a touch held on its pad (the GUITexture
/// beside it), 0 when nothing holds it.
/// </summary>
public class Joystick : MonoBehaviour {
	public Vector2 position;
	// Set for tilt steering: the stick then gives throttle only.
	public bool lockXAxis;

	void Update () {
		Rect pad = GetComponent<GUITexture> ().GetScreenRect ();
		position = Vector2.zero;
		if (Input.GetMouseButton (0) && pad.Contains (Input.mousePosition)) {
			position.x = lockXAxis ? 0 : (Input.mousePosition.x - pad.center.x) / (pad.width / 2);
			position.y = (Input.mousePosition.y - pad.center.y) / (pad.height / 2);
		}
	}
}
