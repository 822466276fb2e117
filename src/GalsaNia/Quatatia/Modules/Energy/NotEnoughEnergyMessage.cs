/*
 * A bus message with no payload beyond its sender, signalling a lack of energy.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class NotEnoughEnergyMessage : MessageBase
	{
		public NotEnoughEnergyMessage(object sender) : base(sender)
		{
		}
	}
}
