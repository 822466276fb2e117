/*
 * Mirrors a pager icon's active state on its active object and asks its ancestors to jump to its
 * page when JumpToPage is called.
 */
using UnityEngine;

public class PagerIconViewModel : MonoBehaviour {
	public GameObject PaagerIconActive;
	public GameObject PagerIconInActive;

	private bool IsActive
	{
		get{return PaagerIconActive.activeSelf;}
		set{PaagerIconActive.SetActive (value);}
	}

	public void OnSetActive(bool isActive)
	{
		IsActive = isActive;
	}

	public void JumpToPage()
	{
		transform.parent.SendMessageUpwards ("JumpToPage",this,SendMessageOptions.DontRequireReceiver);
	}
}
