/*
 * xUnit tests that drive a Scene with text commands ("tap", "wait", "key", "stick", "tilt") and
 * check both the string that Scene.Show returns and static game state in gameControl, gameData,
 * Social.Active and Application. xUnit builds a new instance for each test, so the constructor
 * gives every test a fresh temporary data folder, captured console output and a new Scene.
 * Parallel runs are turned off because these are process-wide statics that concurrent tests would
 * overwrite.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test types its lines into the scene as the host builds it, with its own data folder.
public class GameTests {
	/// <summary>
	/// Captures everything written to Console, so tests can search it for checkpoint and ad
	/// messages.
	/// </summary>
	StringWriter console = new StringWriter ();
	Scene scene;
	/// <summary>
	/// This reads through scene on every use, so after a test replaces scene the property returns
	/// the new scene's car.
	/// </summary>
	PlayerCar car { get { return scene.car; } }

	public GameTests () {
		// An empty folder per test means no saved runs or ghost files carry over between tests.
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		Console.SetOut (console);
		// This is a static, so it is reset before the Scene is built in case an earlier test
		// opened settings.
		gameData.showsettings = false;
		scene = new Scene ();
	}

	/// <summary>
	/// Runs each command in order against the same scene, then returns a single snapshot taken
	/// after the last one.
	/// </summary>
	string play (params string[] lines) {
		foreach (string line in lines) {
			scene.Do (line);
		}
		return scene.Show ();
	}

	/// <summary>
	/// Teleports the car and sets its velocity along its current facing; the default speed of 0
	/// leaves it at rest.
	/// </summary>
	void moveCar (float x, float y, float z, float speed = 0) {
		car.transform.position = new Vector3 (x, y, z);
		car.rigidbody.velocity = car.transform.forward * speed;
	}

	[Fact]
	public void StartShowsLevelZeroWithNoGhostAndQuitEndsTheApp () {
		Assert.StartsWith ("text \"COAST ROAD\" mode \"NONE\" | buttons: quit settings go prev next multi stick\ncar (0.0, 5.0, 0.0)", scene.Show ());
		play ("tap quit");
		Assert.True (Application.quitCalled);
	}

	[Fact]
	public void NextAndPrevStepThroughTheLevelsHeldAtTheEnds () {
		// Prev on the first level and next on the last leave the title unchanged; each wait lets
		// the switch settle before the snapshot.
		Assert.Contains ("COAST ROAD", play ("tap prev", "wait 0.3"));
		Assert.Contains ("HARBOUR BEND", play ("tap next", "wait 0.3"));
		Assert.Contains ("HARBOUR BEND", play ("tap next", "wait 0.3"));
		Assert.Contains ("COAST ROAD", play ("tap prev", "wait 0.3"));
	}

	[Fact]
	public void GoHidesTheMenuAndCountsDownThreeTwoOneBeforeTheTimer () {
		Assert.StartsWith ("text \"3\" | buttons: quit stick", play ("tap go"));
		Assert.Contains ("compass", scene.Show ());
		Assert.Contains ("text \"2\"", play ("wait 1"));
		Assert.Contains ("text \"1\"", play ("wait 1"));
		// The three one-second counts use up 3 s, so the extra 0.1 s shows up on the timer.
		Assert.Contains ("text \"0\" timer \"00.1\"", play ("wait 1.1"));
	}

	[Fact]
	public void KeysDriveAndSteerTheCar () {
		play ("tap go", "wait 3", "key Vertical 1", "wait 2");
		Assert.True (car.transform.position.z > 5 && car.speedo > 50);
		play ("key Horizontal 1", "wait 0.5");
		Assert.True (car.transform.position.x > 1);
	}

	[Fact]
	public void SettingsBlockTheMenuAndTiltSteersWithTheStickAsThrottle () {
		Assert.Contains ("settings: TILT STEERING [off], CLOSE", play ("tap settings"));
		Assert.Contains ("go prev", play ("tap go", "wait 0.1"));
		Assert.DoesNotContain ("settings:", play ("tap tilt", "tap close", "tap go", "wait 3"));
		play ("stick 0.5 1", "tilt 0.5", "wait 2");
		Assert.True (car.transform.position.z > 3 && car.transform.position.x > 1);
	}

	[Fact]
	public void CheckpointsPenaliseSkipsAndJumpStartsAndTurnTheCompass () {
		// The throttle is held from the tap, before the countdown ends, which is what earns the
		// +20s jump-start penalty.
		play ("tap go", "key Vertical 1", "wait 2.5");
		Assert.Contains ("PENALTY +20s", scene.Show ());
		moveCar (4, 5, 20);
		float time = gameControl.stageTime;
		play ("wait 0.5");
		Assert.Contains ("WAY:1", console.ToString ());
		Assert.True (scene.compass.transform.forward.x < -0.1f);
		moveCar (0, 5, 120);
		Assert.Contains ("PENALTY +25s", play ("wait 0.1"));
		// The skipped checkpoint adds 25 s and the two waits add about 0.6 s, so the gain falls in
		// 25.5 to 26.
		Assert.InRange (gameControl.stageTime - time, 25.5f, 26f);
	}

	[Fact]
	public void FinishPostsTenthsShowsAnAdAndKeepsTheBestRunAsTheGhost () {
		play ("tap go", "wait 3", "key Vertical 1", "wait 10");
		// The score is posted in tenths, for example 12.34 s posts 123.
		Assert.Equal (("level0", (long)(gameControl.stageTime * 10)), Social.Active.posted [^1]);
		Assert.Contains ("AD interstitial shown", console.ToString ());
		Assert.Contains ("go prev next", scene.Show ());
		Vector3 recorded = gameData.secPosns [4];
		// The new Scene reads from the same data folder, so it finds the run just saved.
		scene = new Scene ();
		Assert.Contains ("mode \"YOU\"", scene.Show ());
		Assert.Contains ("ghost " + recorded, play ("tap go", "wait 7"));
		// After a slower 999 run is saved and the game is quit, the ghost positions must still
		// match the first recording.
		gameData.saveRecording (999, 0);
		play ("tap quit", "wait 0.5");
		Assert.Equal (recorded, gameData.secFPosns [4]);
	}

	[Fact]
	public void StandingStillShowsStoppedThenAbortsWithNoScore () {
		int posted = Social.Active.posted.Count;
		Assert.Contains ("STOPPED", play ("tap go", "wait 5.5"));
		Assert.DoesNotContain ("ghost", scene.Show ());
		Assert.Contains ("go prev", play ("wait 3"));
		Assert.Equal (posted, Social.Active.posted.Count);
	}

	[Fact]
	public void QuitDuringALongRunAbortsWithAZeroScore () {
		play ("tap go", "key Vertical -1", "wait 14", "tap quit");
		Assert.Equal (("level0", 0L), Social.Active.posted [^1]);
		Assert.False (gameControl.gameStarted);
	}

	[Fact]
	public void MultiLoadsTheFastestOtherPlayersRunAsTheGhost () {
		// Bob's 75 beats Ann's 80, so multi should choose Bob's file.
		File.WriteAllText (Path.Combine (Application.persistentDataPath, "level0.Bob.rec"), "75\n0 5 0\n0 5 30\n");
		File.WriteAllText (Path.Combine (Application.persistentDataPath, "level0.Ann.rec"), "80\n0 5 0\n0 5 10\n");
		play ("tap multi");
		Assert.Equal ("Bob", gameData.fName);
		play ("tap go", "wait 3.5");
		Assert.InRange (scene.ghost.transform.position.z, 12, 18);
	}

	[Fact]
	public void CameraChasesNeverBelowHeightSixThenEasesBack () {
		play ("tap go", "wait 3");
		// With the car at (0, 5, 0), the camera sits 2 above and 8 behind it.
		Assert.True (Vector3.Distance (scene.camera.transform.position, new Vector3 (0, 7, -8)) < 0.2f);
		// Dropping the car to height 2 shows that the camera stops at 6 and does not follow it
		// down.
		moveCar (0, 2, 0);
		play ("wait 3");
		Assert.True (Vector3.Distance (scene.camera.transform.position, new Vector3 (0, 6, -8)) < 0.2f);
		play ("tap quit", "wait 4");
		Assert.True (Vector3.Distance (scene.camera.transform.position, new Vector3 (0, 40, -40)) < 0.2f);
	}

	[Fact]
	public void TinyXmlReaderReadsTagsAndContentsUpToTheEndingTag () {
		// Reads stop at the closing level tag, so the trailing x element is never reached; content
		// comes back trimmed.
		TinyXmlReader reader = new TinyXmlReader ("<level><title> A B </title><tile>1 2 3</tile></level><x>y</x>");
		Assert.True (reader.Read ("level") && reader.tagName == "level");
		Assert.True (reader.Read ("level") && reader.content == "A B");
		Assert.True (reader.Read ("level") && !reader.isOpeningTag);
		Assert.True (reader.Read ("level") && reader.content == "1 2 3");
		reader.Read ("level");
		Assert.False (reader.Read ("level"));
	}

	[Fact]
	public void ThrottleSplitsTorqueOverTheGroundedDrivenWheels () {
		play ("tap go", "wait 3", "key Vertical 1");
		// With two-wheel drive, all of the front wheel's 1375 goes to the front and none to the
		// rear.
		Assert.Equal ((1375f, 0f), (car.FrontLeftWheel.motorTorque, car.RearLeftWheel.motorTorque));
		car.is4wd = true;
		play ("wait 0.02");
		// In four-wheel drive the same 1375 splits 70/30: 0.7 × 1375 = 962.5 and 0.3 × 1375 =
		// 412.5.
		Assert.Equal (962.5f, car.FrontLeftWheel.motorTorque, 0.5f);
		Assert.Equal (412.5f, car.RearRightWheel.motorTorque, 0.5f);
	}

	[Fact]
	public void BackReversesWhenNearlyStoppedAndBrakesWhenMoving () {
		play ("tap go", "wait 3", "key Vertical -1");
		// At rest, back gives −1000 reverse torque; at speed 10 it instead brakes with 800 on the
		// front and 1000 on the rear.
		Assert.Equal ((-1000f, 0f), (car.FrontLeftWheel.motorTorque, car.FrontLeftWheel.brakeTorque));
		moveCar (0, 5, 0, 10);
		play ("wait 0.04");
		Assert.Equal ((0f, 800f, 1000f), (car.FrontLeftWheel.motorTorque, car.FrontLeftWheel.brakeTorque, car.RearLeftWheel.brakeTorque));
	}

	[Fact]
	public void WaterRaisesDragAndCutsTheThrottle () {
		play ("tap go", "wait 3", "key Vertical 1");
		// At height 3.5 the car is in water, so the throttle is cut to zero and drag rises to 0.8.
		moveCar (0, 3.5f, 0);
		play ("wait 0.02");
		Assert.Equal ((0f, 0.8f), (car.FrontLeftWheel.motorTorque, car.rigidbody.drag));
		Assert.True (car.FrontLeftWheel.brakeTorque >= 40);
	}

	[Fact]
	public void SteeringLockNarrowsWithSpeedAndGearsFollowTheWheels () {
		play ("tap go", "wait 3", "key Horizontal 1");
		// The steering lock is 30 at rest and narrows to about 10 at speed 30; the gear goes from
		// 1 at speed 30 to 0 at speed 2.
		Assert.Equal (30f, car.FrontLeftWheel.steerAngle);
		moveCar (0, 5, 0, 30);
		play ("wait 0.04");
		Assert.Equal (10f, car.FrontRightWheel.steerAngle, 0.2f);
		Assert.Equal (1, car.CurrentGear);
		moveCar (0, 5, 0, 2);
		play ("wait 0.04");
		Assert.Equal (0, car.CurrentGear);
	}
}
