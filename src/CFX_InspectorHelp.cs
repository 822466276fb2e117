using UnityEngine;

//This is used for the Prefab inspector.
//It is not used in any way by the scripts in the demo scene.
//Feel free to delete this script.

public class CFX_InspectorHelp : MonoBehaviour {

	//Lock editing of this component
	public bool Locked;
	//Prefab title
	public string Title;
	//Prefab description
	public string HelpText;
	//Message type for importance (0 = info, 1 = warning, 2 = error)
	public int MsgType = 0;
	
	//- Unlock button ----
	[ContextMenu("Unlock editing")]
	void Unlock()
	{
		// Only reachable from the context menu; nothing here sets Locked back to true.
		Locked = false;
	}
}
