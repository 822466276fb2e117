using UnityEngine;

//This is just a small initialisation script for having random effect orientation and movement direction
//It is disabled or deleted on some of the heavier prefabs

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour {

	public float speed = 30.0f;
	public bool gravity = false;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;
	private Vector3 dir;

	// Use this for initialization
	void Start () {
		// All components start positive. After normalizing, axis masks them, so the default
		// forward keeps only z.
		dir = new Vector3( Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f) ).normalized;
		dir.Scale(axis);
		// baseDir is added after normalizing, so speed scales the combined vector.
		dir = dir + baseDir;
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(dir * speed * Time.deltaTime);
		// Gravity is applied as a fixed per-frame offset and never accumulates into speed.
		if (gravity) transform.Translate(Physics.gravity * Time.deltaTime);
	}
}
