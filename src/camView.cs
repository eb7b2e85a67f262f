/*
 * Moves the camera each frame toward one of two targets. While the static carChase flag is set, it
 * follows chaseObject at trackObject's height plus yOffset, never below 6, and faces trackObject;
 * otherwise it eases back to resetObject's position and rotation.
 */
using UnityEngine;

public class camView : MonoBehaviour {
	public Transform trackObject;
	public Transform chaseObject;
	public Transform resetObject;
	public static bool carChase = false;
	public float yOffset = 2f;
	public float closeness = 2f; 
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
		Vector3 newpos;
		float distToPos;
		Vector3 backupPos = transform.position;
		if (carChase) {
			newpos = chaseObject.position;
			newpos.y = trackObject.position.y + yOffset;
			if (newpos.y<6) {
				newpos.y = 6;
			}
			// The step is proportional to the remaining distance; at distance 10, closeness 2 and
			// a 0.02 s frame, it moves 0.4.
			distToPos = Vector3.Distance (newpos, backupPos)*closeness;
			transform.position = Vector3.MoveTowards (backupPos, newpos, distToPos * Time.deltaTime);
			transform.LookAt (trackObject);
			
		} else {
			newpos = resetObject.position;
			distToPos = Vector3.Distance (newpos, backupPos)*closeness;
			transform.position = Vector3.MoveTowards (backupPos,newpos, distToPos * Time.deltaTime);
			// Turns at up to 90 degrees per second.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, resetObject.rotation,90*Time.deltaTime);
		} 
		
	}
}
