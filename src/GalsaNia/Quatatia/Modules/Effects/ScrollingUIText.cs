namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	/// <summary>
	/// Scrolling ui text.
	/// </summary>
	public class ScrollingUIText : MonoBehaviour
	{

		/// <summary>
		/// Show the specified text at given position.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="position">Position.</param>
		public void Show(string text, Vector3 position)
		{

		}

		/// <summary>
		/// Called when the tween was finished.
		/// </summary>
		public void OnTweenFinished()
		{

		}

	}
}
