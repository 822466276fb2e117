/*
 * Carries only its sender; UseEnergyModule publishes it at the end of every click that returns
 * true.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class EnergyUsedMessage : MessageBase
	{
		public EnergyUsedMessage(object sender) : base(sender) { }
	}
}
