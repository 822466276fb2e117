namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	/// <summary>
	/// Handler for destroying gameobjects.
	/// </summary>
	public class DestroyGameObject : MonoBehaviour
	{
		/// <summary>
		/// Destroys the game object.
		/// </summary>
		public void DestroyObject()
		{
			// NGUITools.Destroy is used instead of Object.Destroy, so NGUI handles the teardown.
			NGUITools.Destroy(this.gameObject);
		}
	}
}
