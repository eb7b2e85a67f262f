using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// State shared by the scripts: levels, recorded runs, scores, ads and the settings screen.
/// </summary>
public class gameData : MonoBehaviour {
	public Joystick mobJoystick;
	public static string[] levels;
	public static int lastlevel;
	public static GameObject terrainObj;
	public static GameObject startPos;
	public static string terrainTitle;
	public static GameObject[] waypoints;
	public static bool appstarted;
	public static bool gameActive;
	public static bool showsettings;
	public static string adControl;
	// One slot a second: an hour of driving.
	public static Vector3[] secPosns = new Vector3[3600];
	public static Vector3[] secFPosns = new Vector3[3600];
	public static string fName;
	static int recordedLevel;

	void Start () {
		levels = Directory.GetFiles (Path.Combine (Application.dataPath, "levels"), "*.xml").OrderBy (f => f).Select (File.ReadAllText).ToArray ();
		lastlevel = levels.Length - 1;
		appstarted = true;
	}

	void Update () {
		gameActive = !showsettings;
		if (adControl == "show") {
			adControl = null;
			Advertisement.Show ();
		}
	}

	void OnGUI () {
		if (showsettings) {
			mobJoystick.lockXAxis = GUI.Toggle (new Rect (Screen.width / 2 - 100, 150, 200, 50), mobJoystick.lockXAxis, "TILT STEERING");
			if (GUI.Button (new Rect (Screen.width / 2 - 100, 250, 200, 50), "CLOSE")) {
				showsettings = false;
			}
		}
	}

	// Tiles in driving order: the start on the first, the start line half way to the second,
	// W1..Wn on the next ones and the finish line on the last.
	public static void buildTiles (string level) {
		foreach (Transform old in terrainObj.transform) {
			Destroy (old.gameObject);
		}
		List<Vector3> tiles = new List<Vector3> ();
		TinyXmlReader reader = new TinyXmlReader (level);
		while (reader.Read ()) {
			if (reader.isOpeningTag && reader.tagName == "title") {
				terrainTitle = reader.content;
			} else if (reader.isOpeningTag && reader.tagName == "tile") {
				tiles.Add (parseVector (reader.content));
			}
		}
		// Slot i holds Wi; the last slot stays empty, past the last checkpoint.
		waypoints = new GameObject[tiles.Count];
		for (int i = 0; i < tiles.Count; i++) {
			Vector3 ahead = i + 1 < tiles.Count ? tiles [i + 1] - tiles [i] : tiles [i] - tiles [i - 1];
			Quaternion facing = Quaternion.LookRotation (ahead);
			addTile ("tile" + i, tiles [i], facing, false);
			if (i == 0) {
				startPos.transform.position = tiles [0];
				startPos.transform.rotation = facing;
				addTile ("startline", tiles [0] + ahead / 2, facing, true);
			} else if (i == tiles.Count - 1) {
				addTile ("finishline", tiles [i], facing, true);
			} else {
				waypoints [i] = addTile ("W" + i, tiles [i], facing, true);
			}
		}
	}

	static GameObject addTile (string name, Vector3 position, Quaternion rotation, bool trigger) {
		GameObject tile = new GameObject (name);
		tile.transform.parent = terrainObj.transform;
		tile.transform.position = position;
		tile.transform.rotation = rotation;
		if (trigger) {
			BoxCollider gate = tile.AddComponent<BoxCollider> ();
			gate.isTrigger = true;
			gate.size = new Vector3 (10, 6, 4);
		}
		return tile;
	}

	static Vector3 parseVector (string text) {
		float[] v = text.Split (' ').Select (s => float.Parse (s, CultureInfo.InvariantCulture)).ToArray ();
		return new Vector3 (v [0], v [1], v [2]);
	}

	public static void PostScore (int score, int level, bool finished) {
		Social.ReportScore (score, "level" + level, sent => Debug.Log ((finished ? "FINISHED" : "ABORTED") + (sent ? " score posted" : " score not posted")));
	}

	// A recording: its time in tenths on the first line, then one "x y z" line a second.
	static string recordingFile (int level, string name) {
		return Path.Combine (Application.persistentDataPath, "level" + level + (name == string.Empty ? "" : "." + name) + ".rec");
	}

	static int recordedTime (string file) {
		return int.Parse (File.ReadLines (file).First ());
	}

	public static void clearRecording () {
		Array.Clear (secPosns, 0, secPosns.Length);
	}

	// Keeps the level's best run: a time no better than the saved one leaves it.
	public static void saveRecording (int time, int level) {
		string file = recordingFile (level, string.Empty);
		if (!File.Exists (file) || time < recordedTime (file)) {
			File.WriteAllLines (file, secPosns.Take (time / 10 + 1).Select (p => FormattableString.Invariant ($"{p.x} {p.y} {p.z}")).Prepend (time.ToString ()));
		}
	}

	// An empty name loads the player's own run; with none, the ghost has no positions.
	public static void loadRecording (int level, string name) {
		recordedLevel = level;
		secFPosns = new Vector3[secPosns.Length];
		string file = recordingFile (level, name);
		fName = "NONE";
		if (File.Exists (file)) {
			fName = name == string.Empty ? "YOU" : name;
			string[] lines = File.ReadAllLines (file);
			for (int i = 1; i < lines.Length; i++) {
				secFPosns [i - 1] = parseVector (lines [i]);
			}
		}
	}

	// Other players' runs lie beside the player's own, as level<N>.<player>.rec.
	public static void getMultiplay () {
		string best = Directory.GetFiles (Application.persistentDataPath, "level" + recordedLevel + ".*.rec").OrderBy (recordedTime).FirstOrDefault ();
		if (best != null) {
			loadRecording (recordedLevel, Path.GetFileName (best).Split ('.') [1]);
		}
	}
}
