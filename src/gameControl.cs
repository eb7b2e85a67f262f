/*
 * Runs the menu and race loop. Once gameData.appstarted is set, the first Update calls GameStop to
 * show the menu and load the level. GameStart places the car, moves the buttons out of view,
 * starts a countdown with stageTime at -3, and sets the static flags that PlayerCar and camView
 * read. During a run, a position is recorded each second for the ghost, and trigger names set by
 * PlayerCar drive the start, finish and waypoint logic. A stalled car is warned, then aborted, and
 * both finishing and aborting end in GameStop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class gameControl : MonoBehaviour {
	public GUITexture quitGUI;
	public GUITexture settingsGUI;
	public GUITexture consoleGUI;
	public GUITexture goGUI;
	public GUITexture prevGUI;
	public GUITexture nextGUI;
	public GUITexture multiGUI;
	public GUIText textGUI;
	public GUIText textmodeGUI;
	public GUIText timerGUI;
	public PlayerCar player;
	public GhostCar ghostCar;
	public GameObject compass;
	public GameObject startPos;
	public GameObject gameTerrain;
	bool stageTimer;
	public static bool gameStarted = false;
	private int currentlevel;
	public static float stageTime;
	private int lastwaypoint;
	private int textResetSize;
	private Color textResetColor;
	/// <summary>
	/// Also marks a new zoom cycle when it equals 0.1, which TextZoomUpdate checks.
	/// </summary>
	private float tZoom = 0.1f;
	private int restoreSize = 32;
	/// <summary>
	/// Index of the last recorded second; -1 means none yet.
	/// </summary>
	private int recordTime = -1;
	public static GameObject playTrigger; 
	private bool initialised;
	private string txtZoom;
	private int cdown;

	// Use this for initialization
	void Start () {
		gameData.terrainObj = gameTerrain;
		gameData.startPos = startPos;
		textResetSize = textGUI.fontSize;
		textResetColor = textGUI.material.color;
	}
	// Update is called once per frame
	void Update () {
		if (gameData.appstarted) {
			if (!initialised) {
				initialised = true;
				GameStop ();
			}
			if (stageTimer == true) {
				stageTime += Time.deltaTime;
				if (stageTime > 0) {
					timerGUI.text = stageTime.ToString ("00.0");
					// One sample per whole second: at stageTime 2.3 with recordTime 1, index 2 is
					// stored. The ghost shows only if the loaded recording has a non-zero position
					// for that second.
					if (Mathf.FloorToInt (stageTime) > recordTime) {
						gameData.secPosns [recordTime+=1] = player.transform.position;
						if (gameData.secFPosns[Mathf.FloorToInt(stageTime)]!=Vector3.zero) {
							ghostCar.activate = true;
						} else {
							ghostCar.activate = false;
						}
					}
				}
			}
			
			// Buttons moved to (2,2) lie outside the 0 to 1 viewport range, so clicks can't hit
			// them.
			if (Input.GetMouseButtonDown (0) && gameData.gameActive) {
				if (quitGUI.GetScreenRect ().Contains (Input.mousePosition)) {
					if (gameStarted) {
						AbortGame ();
					} else {
						Debug.Log ("QUIT");
						Application.Quit ();
					}
				}
				if (settingsGUI.GetScreenRect ().Contains (Input.mousePosition)) {
					gameData.showsettings = true;
				}
				if (goGUI.GetScreenRect ().Contains (Input.mousePosition)) {
					GameStart ();
				}
				if (nextGUI.GetScreenRect ().Contains (Input.mousePosition)) {
					if (currentlevel < gameData.lastlevel) {
						currentlevel++;
					}
					StartCoroutine (SwitchLevel ());
				}
				if (prevGUI.GetScreenRect ().Contains (Input.mousePosition)) {
					if (currentlevel > 0) {
						currentlevel--;
					}
					StartCoroutine (SwitchLevel ());
				}
				if (multiGUI.GetScreenRect ().Contains (Input.mousePosition)) {
					gameData.getMultiplay ();										
				}
			}


			if (gameStarted && playTrigger != null) {
				if (playTrigger.name == "finishline") {
					FinishLine ();
				} else if (playTrigger.name == "startline") {
					StartLine ();
				} else if (playTrigger.name.StartsWith ("W")) {
					int waypoint = int.Parse(playTrigger.name.Substring(1));
					Debug.Log("WAY:"+waypoint);
					if (waypoint > lastwaypoint+3) {
						float penalty = (waypoint - lastwaypoint)*5;
						stageTime += penalty;
						txtZoom = "PENALTY +"+penalty.ToString("00")+"s";
						tZoom = 0.1f;
					}
					lastwaypoint = waypoint;
				}
				// Turns the compass level toward the next waypoint at up to 2 radians per second.
				if (gameData.waypoints [lastwaypoint + 1]) {
					Vector3 targetpos = gameData.waypoints [lastwaypoint + 1].transform.position;
					targetpos.y = compass.transform.position.y;
					Vector3 targetDir = targetpos - compass.transform.position;
					Vector3 newDir = Vector3.RotateTowards (compass.transform.forward, targetDir, Time.deltaTime * 2f, 0f);
					compass.transform.rotation = Quaternion.LookRotation (newDir);
				}
			}
			if (gameStarted) {
				// Between 5 and 6 seconds still, STOPPED is shown once; past 8 seconds the run is
				// aborted.
				if (player.motionlessTime > 5) {
					if (player.motionlessTime < 6) {
						if (textGUI.text != "STOPPED") {
							txtZoom = "STOPPED";
							tZoom = 0.1f;
						}
					} else if (player.motionlessTime > 8) {
						AbortGame ();
					}
				}
			} 

			TextZoomUpdate ();
		}
	}
	void StartLine() {
		// Crossing the start line during the countdown adds 20 seconds and ends the countdown.
		if (cdown>0) {
			stageTime+=20;
			txtZoom = "PENALTY +20s";
			cdown=0;
			tZoom = 0.1f;
		} 
	}
	void FinishLine() {
		stageTimer = false;
		gameData.adControl = "show";
		// Time is sent in tenths: 45.67 s becomes 456.
		gameData.PostScore ((int)(stageTime * 10), currentlevel, true);
		gameData.saveRecording ((int)(stageTime * 10), currentlevel);
		GameStop ();
	}
	void AbortGame() {
		// A zero score is posted only for runs longer than 10 seconds.
		if (stageTime > 10) {
			gameData.adControl = "show";
			gameData.PostScore (0, currentlevel, false);
		}
		GameStop ();
	}

	void GameStop() {
		stageTimer = false;
		playTrigger = null;
		gameStarted = false;
		camView.carChase = false;
		compass.SetActive (false);
		settingsGUI.transform.position = new Vector3(1, 1, 1);
		consoleGUI.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
		goGUI.transform.position = new Vector3 (0.5f, 0.5f, 1);
		nextGUI.transform.position = new Vector3 (0.5f, 0.5f, 1);
		prevGUI.transform.position = new Vector3 (0.5f, 0.5f, 1);
		multiGUI.transform.position = new Vector3 (0.5f, 0.5f, 1);
		textmodeGUI.transform.position = new Vector3 (0.5f, 0.5f, 1);
		StartCoroutine (SwitchLevel ());
	}
	void GameStart() {
		player.transform.position = startPos.transform.position;
		player.transform.rotation = startPos.transform.rotation;
		player.rigidbody.velocity = Vector3.zero;
		ghostCar.transform.rotation = startPos.transform.rotation;
		camView.carChase = true;
		gameStarted = true;
		compass.SetActive (true);
		settingsGUI.transform.position = new Vector3 (2, 2, 1);
		consoleGUI.transform.position = new Vector3(2f, 2f, 0.5f);
		goGUI.transform.position = new Vector3(2, 2, 1);
		nextGUI.transform.position = new Vector3(2, 2, 1);
		prevGUI.transform.position = new Vector3(2, 2, 1);
		multiGUI.transform.position = new Vector3(2, 2, 1);
		textmodeGUI.transform.position = new Vector3(2, 2, 1);
		cdown = 3;
		txtZoom = "3";
		tZoom = 0.1f;
		// Starting at -3 holds the timer text and position recording until the 3-count ends.
		stageTime = -3;
		recordTime = -1;
		lastwaypoint = 0;
		stageTimer = true;
		player.motionlessTime = 0;
		gameData.clearRecording ();
	}
	
	IEnumerator SwitchLevel() {
		textGUI.fontSize = textResetSize;
		textGUI.material.color = textResetColor;
		textGUI.text = "LOADING..";
		// The wait lets the loading text render before buildTiles runs.
		yield return new WaitForSeconds (0.2f);
		gameData.buildTiles (gameData.levels [currentlevel]);
		textGUI.text = gameData.terrainTitle;
		cdown = 0;
		// With txtZoom null, TextZoomUpdate skips, so the title stays at its reset size.
		tZoom = 5;
		txtZoom = null;

		player.transform.position = startPos.transform.position;
		player.transform.rotation = startPos.transform.rotation;
		player.rigidbody.velocity = Vector3.zero;
		gameData.loadRecording (currentlevel, string.Empty);		
		textmodeGUI.text = gameData.fName;
	}
	void TextZoomUpdate() {
		if (txtZoom != null) {
			if (tZoom == 0.1f) {
				textGUI.text = txtZoom;
			} 
			// Zoom grows by 4 per second and fades after 2, so each cycle lasts about one second;
			// a countdown of 3 shows 3, 2, 1 and 0 before clearing.
			tZoom += (Time.deltaTime * 4);
			textGUI.fontSize = (int)(tZoom * restoreSize);
			if (tZoom > 2) {
				Color tempCol = textGUI.material.color;
				tempCol.a -= (2*Time.deltaTime);
				textGUI.material.color = tempCol;
			}
			if (tZoom > 4) {
				tZoom = 0.1f;
				if (cdown>0)
				{
					cdown --;
					txtZoom = cdown.ToString();
				} else {
					txtZoom = null;
				}
				textGUI.text = string.Empty;
				textGUI.fontSize = textResetSize;
				textGUI.material.color = textResetColor;
			}
		}
	}
}
