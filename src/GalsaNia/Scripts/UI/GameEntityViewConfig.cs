/*
 * Bundles a camera with the game object it should show.
 */
using UnityEngine;

namespace GalsaNia.Scripts.UI
{
	public class GameEntityViewConfig
	{
		public Camera Camera { get; set; }
		public GameObject GameObject { get; set; }
	}
}
