namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
	using GalsaNia.Core.Messages;

	/// <summary>
	/// Toggle effects messages.
	/// Gets send when a visual toggle gets changed.
	///  Use to Disable/ Enable GUI, if effects are active.
	/// </summary>
	public class ToggleEffectsMessage : MessageBase
	{
		/// <summary>
		/// True when queued visual effects may start, false while a window or loading screen hides
		/// them.
		/// </summary>
		public bool EnableEffects;

		public ToggleEffectsMessage(object sender, bool enable)
			: base(sender)
		{
			EnableEffects = enable;
		}
	}
}
