/*
 * A bus message that carries the new energy values after a change.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class EnergyChangedMessage : MessageBase
	{
		public EnergyChangedMessage(object sender, IEnergyInfo newEnergy) : base(sender)
		{
			EnergyInfo = newEnergy;
		}

		public IEnergyInfo EnergyInfo { get; private set; }
	}


}
