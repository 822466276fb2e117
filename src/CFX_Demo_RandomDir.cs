using UnityEngine;

//This is just a small initialisation script for having random effect orientation and movement direction
//It is disabled or deleted on some of the heavier prefabs

public class CFX_Demo_RandomDir : MonoBehaviour {

	public Vector3 min = new Vector3(0, 0, 0);
	public Vector3 max = new Vector3(0, 360, 0);

	// Use this for initialization
	void Start () {
		// Each axis is drawn independently between min and max. The defaults randomize only the Y
		// rotation, from 0 to 360.
		transform.eulerAngles = new Vector3( Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z) );
	}
}
