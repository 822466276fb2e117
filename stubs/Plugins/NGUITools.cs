// Stands in for NGUITools, the static helper of the NGUI plug-in: AddChild and Destroy.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Instantiates the prefab as a child of the parent, at the parent's origin with no rotation and unit scale.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			var t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}

	/// <summary>Takes a game object out of its parent at once and destroys it; other objects are destroyed as usual.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		var go = obj as GameObject;
		if (go != null)
			go.transform.SetParent(null);
		Object.Destroy(obj);
	}
}
