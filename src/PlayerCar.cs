/*
 * Drives a four-wheel vehicle through Unity WheelColliders. Each physics step it updates a
 * motionless timer, derives engine RPM from the front wheels and the current gear, picks a gear,
 * and sums joystick, tilt and keyboard input, which is read only while gameControl.gameStarted is
 * set. It then applies anti-roll forces and sets motor, brake and steer values on the wheels.
 * antiRoll runs before torque is assigned because the grounded flags it sets decide which wheels
 * get drive. Update turns the latest RPM and throttle into engine pitch and a speedometer value,
 * and triggers are handed to gameControl.playTrigger.
 */
using UnityEngine;
#pragma warning disable 618
public class PlayerCar : MonoBehaviour {	
	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;
	public WheelCollider RearLeftWheel;
	public WheelCollider RearRightWheel;
	public int CurrentGear;
	/// <summary>
	/// Indexed by CurrentGear, and the ratio multiplies both the front-wheel RPM (to give
	/// EngineRPM) and the drive torque, so later entries give less torque at the same wheel speed.
	/// </summary>
	public float[] GearRatio = {5.5f,4f,3f,2.2f,1.8f}; 
	public float EngineTorque = 500; 
	public float GearUpperRPM = 3000; 
	public float GearLowerRPM = 1000; 
	public bool is4wd;
	/// <summary>
	/// Written in FixedUpdate and read by Update for pitch, by ShiftGears and by the engineFactor
	/// fade.
	/// </summary>
	private float EngineRPM;
	public float BrakeTorque = 1000;
	public float speedo;
	public float massForwardAdj = 0.2f;
	public float massHeightAdj = -0.3f;
	public float AntiRoll = 2000f;
	public float friction = 0.05f;
	public GameObject audEngine;
	public AudioClip bashSound;
	public Joystick mobJoystick;
	Vector3 lastPos = Vector3.zero;
	public bool groundedFL;
	public bool groundedFR;
	public bool groundedRL;
	public bool groundedRR;
	public float inVal;
	/// <summary>
	/// gameControl reads this to show STOPPED after 5 seconds and abort the run after 8.
	/// </summary>
	public float motionlessTime;

	void Start() {
		// x is forced to 0, y is lowered by massHeightAdj (default -0.3) and z is moved forward by
		// massForwardAdj (default 0.2).
		rigidbody.centerOfMass = new Vector3 (0f, rigidbody.centerOfMass.y + massHeightAdj, rigidbody.centerOfMass.z + massForwardAdj);
	}

	void Update() {
		// Example: EngineRPM 1500, GearUpperRPM 3000, no throttle gives 0.5 * 0.2 + 1 = 1.1; the
		// result is capped at 2.2 below.
		audEngine.audio.pitch = Mathf.Abs (EngineRPM / GearUpperRPM)*Mathf.Clamp(Mathf.Abs(inVal),0.2f,1f)+1;
		if (audEngine.audio.pitch > 2.2f) {
			audEngine.audio.pitch = 2.2f;
		}

		float avgWheelRPM;
		avgWheelRPM = (FrontLeftWheel.rpm + FrontRightWheel.rpm + RearLeftWheel.rpm + RearRightWheel.rpm) / 4;
		speedo = (avgWheelRPM * FrontLeftWheel.radius * 0.8f); 
	}
	void OnTriggerEnter(Collider other) {
		// Only the latest trigger is kept; gameControl reads it each frame during a run and clears
		// it in GameStop.
		gameControl.playTrigger = other.gameObject;
	}
	void OnCollisionEnter(Collision coll) {
		if (coll.gameObject.rigidbody) {
			audio.PlayOneShot(bashSound);
		}
	}
	void FixedUpdate() {
		checkMotion ();
		// Example: front wheels averaging 500 rpm in gear 0 (ratio 5.5) give 2750.
		EngineRPM = ((FrontLeftWheel.rpm + FrontRightWheel.rpm) / 2) * GearRatio[CurrentGear];
		float frictionEffect = EngineRPM * friction;
		ShiftGears();

		// Both values are rebuilt each step by adding every source, so combined inputs can exceed
		// ±1, e.g. joystick plus keyboard gives an inVal of up to 2.
		inVal = 0f;
		float steerVal = 0f;

		if (gameControl.gameStarted) {
			if (mobJoystick.lockXAxis) {
				Vector3 v = Input.acceleration.normalized;
				// Tilt steering doubles the tilt angle and clamps it, so about 0.5 radians
				// (roughly 29 degrees) of sideways tilt reaches full lock.
				steerVal += Mathf.Clamp(2 * Mathf.Atan2(v.x, Mathf.Abs(v.y)), -1f, 1f);
			}

			inVal += Mathf.Clamp (mobJoystick.position.y, -1f, 1f);
			steerVal += Mathf.Clamp (mobJoystick.position.x, -1f, 1f);

			inVal += Input.GetAxis ("Vertical");
			steerVal += Input.GetAxis ("Horizontal");
		}
		
		antiRoll ();
		// WheelCollider keeps its last torque values, so all are zeroed here and only the chosen
		// branch below sets new ones.
		RearLeftWheel.motorTorque = 0;
		RearRightWheel.motorTorque=0;
		FrontLeftWheel.motorTorque=0;
		FrontRightWheel.motorTorque=0;
		FrontLeftWheel.brakeTorque=0;
		FrontRightWheel.brakeTorque=0;
		RearLeftWheel.brakeTorque=0;
		RearRightWheel.brakeTorque=0;
		float engineFactor = 1f;
		// Linear fade between 4000 and 6000 RPM; at 5000 the factor is 0.5.
		if (EngineRPM > 4000) {
			engineFactor = (6000-EngineRPM)/2000;
		}
		if (EngineRPM>5999) {
			engineFactor = 0;
		}

		if (transform.position.y<4.2) {
			rigidbody.drag = 0.8f;
		} else {
			rigidbody.drag=0.1f;
		}

		// Below this height throttle is dropped, so the car takes the coasting brake branch.
		if (transform.position.y<3.8) {
			inVal = 0;
		}
		// Coasting: light brakes, with the front ones growing with RPM through frictionEffect.
		if (inVal == 0f) {
				FrontLeftWheel.brakeTorque = 40f+frictionEffect;
				FrontRightWheel.brakeTorque = 40f+frictionEffect;
				RearLeftWheel.brakeTorque = 50f;
				RearRightWheel.brakeTorque = 50f;
     	} else if (inVal > 0) {
			// Front drive gets the whole share by default. In 4wd with a front wheel grounded,
			// front gets 0.7 and rear 0.3, each split over grounded wheels; with all four
			// grounded, each front wheel gets 0.35 and each rear 0.15.
			float frontFactor = 1f;
			float rearFactor = 0.3f;
			float tempRear = 0f;
			float tempFront = 0f;
			if (groundedFL) {tempFront ++;}
			if (groundedFR) {tempFront ++;}
			
			if (is4wd) {
				if (tempFront==0) {
					rearFactor = 0.7f;
				}
				float tempRearDiv = 0;
				if (groundedRL) {tempRearDiv ++;}
				if (groundedRR) {tempRearDiv ++;}
				if (tempFront>0) {
					tempRear = rearFactor / tempRearDiv;
					frontFactor = 0.7f;
					if (groundedRL) {
						RearLeftWheel.motorTorque = EngineTorque*engineFactor * tempRear *GearRatio[CurrentGear] * inVal;
					}
					if (groundedRR) {
						RearRightWheel.motorTorque = EngineTorque*engineFactor * tempRear *GearRatio[CurrentGear] * inVal;
					}
				}
			} 

			if (tempFront>0) {
				tempFront = frontFactor / tempFront;
				if (groundedFL) {
					FrontLeftWheel.motorTorque = EngineTorque*engineFactor * tempFront *GearRatio[CurrentGear] * inVal;
				}
				if (groundedFR) {
					FrontRightWheel.motorTorque = EngineTorque*engineFactor * tempFront *GearRatio[CurrentGear] * inVal;
				}
			}
		} else if (inVal < 0) {
				// Below 2 rpm on average the front wheels reverse at double torque; otherwise the
				// car brakes. With inVal -1 and BrakeTorque 1000, front wheels get 800 and rear
				// wheels 1000.
				if ((FrontLeftWheel.rpm+FrontRightWheel.rpm)/2 < 2) {
					FrontLeftWheel.motorTorque = EngineTorque*inVal*2;
					FrontRightWheel.motorTorque = EngineTorque*inVal*2;
				} else {
					FrontLeftWheel.motorTorque=0;
					FrontRightWheel.motorTorque=0;
					FrontLeftWheel.brakeTorque=BrakeTorque*-inVal*0.8f;
					FrontRightWheel.brakeTorque=BrakeTorque*-inVal*0.8f;
					RearLeftWheel.brakeTorque=BrakeTorque*-inVal;
					RearRightWheel.brakeTorque=BrakeTorque*-inVal;
				}
		} 
		// Lock shrinks with speed: up to 10 units/s the full 30 degrees, at 20 units/s the divisor
		// is 2, so 15 degrees.
		FrontLeftWheel.steerAngle = 30 * steerVal/Mathf.Clamp(rigidbody.velocity.magnitude/10,1,30);
		FrontRightWheel.steerAngle = 30 * steerVal/Mathf.Clamp(rigidbody.velocity.magnitude/10,1,30);
		
	}
	void checkMotion() {
		// lastPos moves only after a 0.1 step, so slow creeping still adds to motionlessTime.
		if (Vector3.Distance (transform.position, lastPos) > 0.1f) {
			lastPos = transform.position;
			motionlessTime = 0;
		} else {
			motionlessTime += Time.deltaTime;
		}
	}
	void ShiftGears() {
		int AppropriateGear = CurrentGear;
		
		// Upshift picks the first gear whose ratio keeps FrontLeftWheel rpm under GearUpperRPM; at
		// 600 rpm, 5.5 gives 3300 and 4 gives 2400, so gear 1. If none fits, the gear stays the
		// same.
		if ( EngineRPM >= GearUpperRPM ) {
			for ( int i = 0; i < GearRatio.Length; i ++ ) {
				if (FrontLeftWheel.rpm * GearRatio[i] < GearUpperRPM ) {
					AppropriateGear = i;
					break;
				}
			}
			
			CurrentGear = AppropriateGear;
		}


		// Downshift scans from the top for the first gear above GearLowerRPM and falls back to
		// gear 0; at 200 rpm, only 5.5 gives more than 1000, so gear 0.
		if ( EngineRPM <= GearLowerRPM ) { 
			AppropriateGear = 0;
			
			for ( int j = GearRatio.Length-1; j >= 0; j -- ) {
				if (FrontLeftWheel.rpm * GearRatio[j] > GearLowerRPM ) {
					AppropriateGear = j;
					break;
				}
			}
			
			CurrentGear = AppropriateGear;
		}
	}

	void antiRoll() {
		// An airborne wheel counts as fully extended (1).
		float travelL = 1;
		float travelR = 1;		

		WheelHit hit;

		groundedFL = FrontLeftWheel.GetGroundHit(out hit);
		if (groundedFL) {
			// Compression fraction: the hit point's depth below the wheel centre minus the radius,
			// over the suspension length, so 0 is fully compressed and 1 fully extended.
			travelL = (-FrontLeftWheel.transform.InverseTransformPoint(hit.point).y - FrontLeftWheel.radius) / FrontLeftWheel.suspensionDistance;
		}
		groundedFR = FrontRightWheel.GetGroundHit(out hit);
		if (groundedFR) {
			travelR = (-FrontRightWheel.transform.InverseTransformPoint(hit.point).y - FrontRightWheel.radius) / FrontRightWheel.suspensionDistance;
		}

		// Example: travelL 0.2, travelR 0.6 and AntiRoll 2000 give -800, pushing the compressed
		// left side up and the right side down by 800.
		float antiRollForce = (travelL-travelR) * AntiRoll;
		if (groundedFL) {
			rigidbody.AddForceAtPosition(FrontLeftWheel.transform.up * -antiRollForce, FrontLeftWheel.transform.position);
		}
		if (groundedFR) {
			rigidbody.AddForceAtPosition(FrontRightWheel.transform.up * antiRollForce, FrontRightWheel.transform.position);
		}

		// Reset so front-axle values don't carry into the rear calculation.
		travelL = 1;
		travelR = 1;
		groundedRL = RearLeftWheel.GetGroundHit(out hit);
		if (groundedRL) {
			travelL = (-RearLeftWheel.transform.InverseTransformPoint(hit.point).y - RearLeftWheel.radius) / RearLeftWheel.suspensionDistance;
		}
		groundedRR = RearRightWheel.GetGroundHit(out hit);
		if (groundedRR) {
			travelR = (-RearRightWheel.transform.InverseTransformPoint(hit.point).y - RearRightWheel.radius) / RearRightWheel.suspensionDistance;
		}
		
		antiRollForce = (travelL-travelR) * AntiRoll;
		if (groundedRL) {
			rigidbody.AddForceAtPosition(RearLeftWheel.transform.up * -antiRollForce, RearLeftWheel.transform.position);
		}
		if (groundedRR){ 
			rigidbody.AddForceAtPosition(RearRightWheel.transform.up * antiRollForce, RearRightWheel.transform.position);
		}
	} 
}
