using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Checked every frame; with no children at the start, it is destroyed on its first Update.
		if(transform.childCount == 0)
			GameObject.Destroy(this.gameObject);
	}
}
