using UnityEngine;
using System.Collections;

//This is just a small preload script for fixing the threaded particle system bug
//http://forum.unity3d.com/threads/110718-ParticleSystem-threading-crash-at-ParticleSystem-Emit%28%29

[RequireComponent(typeof(ParticleSystem))]
public class CFX_ShurikenThreadFix : MonoBehaviour {

	ParticleSystem[] systems;
	
	void OnEnable()
	{
		systems = GetComponentsInChildren<ParticleSystem>();
		// Emission stays off for this system and all children until one frame has passed.
		foreach (ParticleSystem ps in systems) ps.enableEmission = false;
		StartCoroutine("WaitFrame");
	}
	
	System.Collections.IEnumerator WaitFrame()
	{
		yield return null;		
		foreach (ParticleSystem ps in systems)
		{
			ps.enableEmission = true;
			// Play(true) also starts the child systems.
			ps.Play(true);
		}
	} 
}
