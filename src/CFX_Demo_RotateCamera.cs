using UnityEngine;

//This script rotates the camera around a given transform

public class CFX_Demo_RotateCamera : MonoBehaviour {

	public Transform rotationCenter;
	public float speed = 30.0f;
	/// <summary>
	/// Static, so turning it off stops every instance at once.
	/// </summary>
	public static bool rotating = true;
	
	// Update is called once per frame
	void Update () {
		// speed is in degrees per second around world up.
		if (rotating)
			transform.RotateAround(rotationCenter.position, Vector3.up, speed * Time.deltaTime);
	}
}
