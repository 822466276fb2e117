namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	/// <summary>
	/// Configuration class to specify a custom particle color and placement.
	/// </summary>
	public class EffectConfig
	{
		/// <summary>
		/// Sets a custom color for the particles of the effect
		/// </summary>
		/// <value>The color of the alternative effect.</value>
		public Color? EffectColor { get; set; }

		/// <summary>
		/// Sets a custom position for the effect.
		/// To control the position of the animation, always use this, do not manipulate
		/// the created GameObject!
		/// </summary>
		public Vector2? Position { get; set; }
	}
}
