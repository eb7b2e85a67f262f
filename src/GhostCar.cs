using UnityEngine;

/// <summary>
/// Replays the loaded recording (gameData.secFPosns, one position a second) by the stage time,
/// shown only while gameControl activates it during a run.
/// </summary>
public class GhostCar : MonoBehaviour {
	public bool activate;

	void Update () {
		renderer.enabled = activate && gameControl.gameStarted && gameControl.stageTime > 0;
		if (renderer.enabled) {
			int sec = Mathf.FloorToInt (gameControl.stageTime);
			Vector3 from = gameData.secFPosns [sec];
			Vector3 to = gameData.secFPosns [sec + 1];
			// Past the recording's last second the ghost holds there.
			if (to == Vector3.zero) {
				to = from;
			}
			transform.position = Vector3.Lerp (from, to, gameControl.stageTime - sec);
			if (to != from) {
				transform.rotation = Quaternion.LookRotation (to - from);
			}
		}
	}
}
