namespace GalsaNia.Quatatia.Modules.Effects
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Partible system auto destroy.
	/// Destroys a particle system after usage, so the scene is not polluted
	/// with unused gameobjects.
	/// </summary>
	[RequireComponent(typeof(ParticleSystem))]
	public class ParticleSystemAutoDestroy : MonoBehaviour
	{
		public Action onDestroy;

		// Use this for initialization
		void Start()
		{
			// Destruction is timed to the system's duration, so particles still alive at that
			// moment are cut off.
			Destroy(gameObject, GetComponent<ParticleSystem>().duration);
		}

		void OnDestroy()
		{
			if (onDestroy != null)
			{
				// Reports completion to the owning effect, whether destruction came from the timer
				// or from anything else.
				onDestroy();
			}
		}
	}
}
