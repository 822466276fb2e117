namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Effects.Interfaces;

	/// <summary>
	/// Effect message.
	/// Wap-up for an effect to flow through the message bus.
	/// </summary>
	public class EffectMessage : MessageBase
	{
		/// <summary>
		/// Effects travel on the message bus wrapped in this message; EffectManager ignores
		/// messages whose effect is null.
		/// </summary>
		private IEffect _effect;

		/// <summary>
		/// Initializes a new instance of the <see cref="EffectMessage"/> class.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="effect">Effect.</param>
		public EffectMessage(object sender, IEffect effect) : base(sender)
		{
			_effect = effect;
		}

		/// <summary>
		/// Gets the effect.
		/// </summary>
		/// <value>The effect.</value>
		public IEffect Effect { get { return _effect; } }
	}
}
