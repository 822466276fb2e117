namespace GalsaNia.Quatatia.Modules.Effects
{
	/// <summary>
	/// Wobble text effect.
	/// </summary>
	class WobbleTextEffect : AbstractPrefabVisualEffect
	{
		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
		}
	}
}
