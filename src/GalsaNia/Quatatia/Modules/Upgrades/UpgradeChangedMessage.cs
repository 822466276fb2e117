using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
	/// <summary>
	/// Message to inform that an upgrade changed.
	/// </summary>
	public class UpgradeChangedMessage : MessageBase
	{
		/// <summary>
		/// Listeners only learn that something changed and have to read the current state
		/// themselves.
		/// </summary>
		public UpgradeChangedMessage(object sender) : base(sender)
		{
		}
	}
}
