// The host: the engine's and the device's part. It builds the scene a Unity scene file would hold,
// runs frames, turns typed lines into input and prints what the screen shows.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene builds the game's objects in code, and each GameObject it creates is added to
/// Engine.objects, so every one of them takes part in every Engine.Frame. The public fields keep
/// the objects that Show reads and that Do reads or taps.
/// </summary>
public class Scene {
	public PlayerCar car;
	public GhostCar ghost;
	public GameObject camera, compass;
	public GUITexture[] buttons;
	public GUIText[] texts;
	/// <summary>
	/// This is the screen point where the stick is held between commands, or null when it is
	/// released. holdStick puts the mouse back here after each tap.
	/// </summary>
	Vector3? stickHeldAt;

	public Scene () {
		// Reset must come first. It clears objects, started behaviours and coroutines left from an
		// earlier scene, and it resets Time, Input and the quit flag.
		Engine.Reset ();
		GameObject pad = new GameObject ("stick");
		pad.AddComponent<GUITexture> ().pixelInset = new Rect (20, 20, 160, 160);
		Joystick stick = pad.AddComponent<Joystick> ();
		// The same Joystick is given to gameData, whose settings toggle locks its x axis, and to
		// the car.
		new GameObject ("data").AddComponent<gameData> ().mobJoystick = stick;

		GameObject body = new GameObject ("car");
		body.AddComponent<Rigidbody> ().mass = 1200;
		body.AddComponent<AudioSource> ();
		car = body.AddComponent<PlayerCar> ();
		// The wheels must be direct children of the body, because Rigidbody.Step finds
		// WheelColliders only among the body's child transforms. The front pair sits 1.3 ahead of
		// the centre and the rear pair 1.2 behind it.
		car.FrontLeftWheel = child (body, "FL", new Vector3 (-0.8f, 0, 1.3f)).AddComponent<WheelCollider> ();
		car.FrontRightWheel = child (body, "FR", new Vector3 (0.8f, 0, 1.3f)).AddComponent<WheelCollider> ();
		car.RearLeftWheel = child (body, "RL", new Vector3 (-0.8f, 0, -1.2f)).AddComponent<WheelCollider> ();
		car.RearRightWheel = child (body, "RR", new Vector3 (0.8f, 0, -1.2f)).AddComponent<WheelCollider> ();
		car.audEngine = child (body, "engine", Vector3.zero);
		car.audEngine.AddComponent<AudioSource> ();
		car.bashSound = new AudioClip { name = "crash" };
		car.mobJoystick = stick;
		compass = child (body, "compass", new Vector3 (0, 2, 0));

		GameObject ghostCar = new GameObject ("ghost");
		ghostCar.AddComponent<Renderer> ();
		ghost = ghostCar.AddComponent<GhostCar> ();

		camera = new GameObject ("camera");
		camView view = camera.AddComponent<camView> ();
		view.trackObject = body.transform;
		view.chaseObject = child (body, "chase", new Vector3 (0, 3, -8)).transform;
		view.resetObject = new GameObject ("camreset").transform;
		view.resetObject.position = new Vector3 (0, 40, -40);
		view.resetObject.rotation = Quaternion.LookRotation (new Vector3 (0, -1, 1));

		gameControl game = new GameObject ("game").AddComponent<gameControl> ();
		// x and y are viewport fractions and the inset is a pixel offset from there. For quit, (1,
		// 1) with inset (-70, -70, 60, 60) on an 800 by 600 screen gives the rect 730..790 by
		// 530..590, centred at (760, 560).
		game.quitGUI = button ("quit", 1, 1, new Rect (-70, -70, 60, 60));
		game.settingsGUI = button ("settings", 1, 1, new Rect (-140, -70, 60, 60));
		game.consoleGUI = button ("console", 0.5f, 0.5f, new Rect (-250, -200, 500, 400));
		game.goGUI = button ("go", 0.5f, 0.5f, new Rect (-60, -120, 120, 50));
		game.prevGUI = button ("prev", 0.5f, 0.5f, new Rect (-250, -25, 80, 50));
		game.nextGUI = button ("next", 0.5f, 0.5f, new Rect (170, -25, 80, 50));
		game.multiGUI = button ("multi", 0.5f, 0.5f, new Rect (-60, -190, 120, 50));
		// The stick pad must stay last, because the "stick" command takes buttons.Last(). Only the
		// objects listed here can be tapped by name or shown as buttons.
		buttons = new [] { game.quitGUI, game.settingsGUI, game.goGUI, game.prevGUI, game.nextGUI, game.multiGUI, pad.GetComponent<GUITexture> () };
		game.textGUI = text ("text", 0.5f);
		game.textmodeGUI = text ("mode", 0.4f);
		game.timerGUI = text ("timer", 0.95f);
		texts = new [] { game.textGUI, game.textmodeGUI, game.timerGUI };
		game.player = car;
		game.ghostCar = ghost;
		game.compass = compass;
		game.startPos = new GameObject ("start");
		game.gameTerrain = new GameObject ("terrain");
		// Half a second is 25 frames at a deltaTime of 0.02, so Start and the first updates run
		// before the first Show.
		Run (0.5f);
	}

	static GameObject child (GameObject parent, string name, Vector3 at) {
		GameObject o = new GameObject (name);
		o.transform.parent = parent.transform;
		o.transform.localPosition = at;
		return o;
	}

	static GUITexture button (string name, float x, float y, Rect inset) {
		GUITexture b = new GameObject (name).AddComponent<GUITexture> ();
		b.transform.position = new Vector3 (x, y, 1);
		b.pixelInset = inset;
		return b;
	}

	static GUIText text (string name, float y) {
		GUIText t = new GameObject (name).AddComponent<GUIText> ();
		t.transform.position = new Vector3 (0.5f, y, 1);
		return t;
	}

	public void Run (float seconds) {
		// The 1e-4 margin stops float drift from adding a frame. Run(0.5) makes exactly 25 frames,
		// not 26.
		for (float t = 0; t < seconds - 1e-4f; t += Time.deltaTime) {
			Engine.Frame ();
		}
	}

	/// <summary>
	/// The origin is bottom left and the right and top edges are excluded, so a button placed past
	/// 800 or 600 counts as off screen and Show leaves it out.
	/// </summary>
	static bool onScreen (Vector3 p) { return p.x >= 0 && p.x < Screen.width && p.y >= 0 && p.y < Screen.height; }

	static Vector3 centre (Rect r) { return new Vector3 (r.center.x, r.center.y); }

	// A button by name, a settings control by the start of its label, or a screen point "X Y".
	Vector3? find (string[] w) {
		// Exactly two numbers after the command give a raw point, as in "tap 100 200".
		if (w.Length == 3 && float.TryParse (w [1], out float x) && float.TryParse (w [2], out float y)) {
			return new Vector3 (x, y);
		}
		// The remaining words are joined, so multi-word names work. "tap tilt" matches the toggle
		// labelled "TILT STEERING [off]" by a case-insensitive prefix.
		string name = string.Join (" ", w.Skip (1));
		GUITexture b = buttons.FirstOrDefault (g => g.name == name);
		if (b) {
			return centre (b.GetScreenRect ());
		}
		// GUI.shown holds the controls drawn in the last frame's OnGUI, and their rects count y
		// from the top. The y is flipped here, so a centre at y 175 becomes 425. Only the first
		// match is used.
		foreach (var c in GUI.shown.Where (c => c.text.StartsWith (name, StringComparison.OrdinalIgnoreCase))) {
			return new Vector3 (c.rect.center.x, Screen.height - c.rect.center.y);
		}
		return null;
	}

	// The mouse stands for the one touch: between taps it rests on the stick, if one is held.
	void holdStick () {
		// If no stick is held, the mouse is released and moved to (0, 0).
		Input.mouseHeld = stickHeldAt != null;
		Input.mousePosition = stickHeldAt ?? Vector3.zero;
	}

	public void Do (string line) {
		string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w.FirstOrDefault ()) {
		case "tap":
			Vector3? p = find (w);
			if (p == null || !onScreen (p.Value)) {
				Console.WriteLine ("nothing to tap there");
				return;
			}
			// The tap lasts one frame with both down and held set, so GetMouseButtonDown and the
			// GUI see the press once. mouseDown is then cleared before the closing frame.
			Input.mousePosition = p.Value;
			Input.mouseDown = Input.mouseHeld = true;
			Engine.Frame ();
			Input.mouseDown = false;
			holdStick ();
			break;
		case "key":
			// The axis keeps this value for GetAxis until another "key" line changes it, as in
			// "key Vertical 1". A line without both words throws, as does a value that float.Parse
			// rejects.
			Input.axes [w [1]] = float.Parse (w [2]);
			break;
		case "stick":
			Rect pad = buttons.Last ().GetScreenRect ();
			// The offsets are -1..1, scaled by 79 px from the pad centre. The pad (20, 20, 160,
			// 160) has its centre at (100, 100), so "stick 0 1" gives (100, 179), which Joystick
			// reads as y 79/80 = 0.9875. A scale of 80 would reach 180, which Rect.Contains
			// excludes. Fewer than two numbers releases the stick.
			stickHeldAt = w.Length < 3 ? null : new Vector3 (pad.center.x + float.Parse (w [1]) * 79, pad.center.y + float.Parse (w [2]) * 79);
			holdStick ();
			break;
		case "tilt":
			// Only x changes; y stays at -1, the value that Reset sets.
			Input.acceleration = new Vector3 (float.Parse (w [1]), -1, 0);
			break;
		case "wait":
			// Run has already advanced the frames, so no extra frame follows.
			Run (float.Parse (w [1]));
			return;
		default:
			Console.WriteLine ("commands: see README.md");
			return;
		}
		// Every other command ends with one frame, so its effect appears in the next Show.
		Engine.Frame ();
	}

	public string Show () {
		// A text is listed only when it is non-empty and its x is no more than 1, so moving it
		// past the right edge hides it.
		string shown = string.Join (" ", texts.Where (t => t.transform.position.x <= 1 && t.text != "").Select (t => t.name + " \"" + t.text + "\""));
		shown += " | buttons: " + string.Join (" ", buttons.Where (b => onScreen (centre (b.GetScreenRect ()))).Select (b => b.name));
		if (GUI.shown.Any ()) {
			shown += " | settings: " + string.Join (", ", GUI.shown.Select (c => c.text));
		}
		shown += "\ncar " + car.transform.position + " speedo " + car.speedo.ToString ("0.0") + " gear " + car.CurrentGear;
		// The ghost is printed only while GhostCar leaves its renderer enabled.
		if (ghost.renderer.enabled) {
			shown += " | ghost " + ghost.transform.position;
		}
		if (compass.activeSelf) {
			shown += " | compass " + compass.transform.forward;
		}
		return shown;
	}

	static void Main () {
		Scene scene = new Scene ();
		Console.WriteLine (scene.Show ());
		string line;
		// The loop ends when Application.Quit has been called or input runs out.
		while (!Application.quitCalled && (line = Console.ReadLine ()) != null) {
			scene.Do (line);
			Console.WriteLine (scene.Show ());
		}
	}
}
