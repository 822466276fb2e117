/*
 * A bus message naming the entity that was not a valid target in energy mode.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class EnergyModeInvalidTargetMessage : MessageBase
	{
		public EnergyModeInvalidTargetMessage(object sender, GameEntity target) : base(sender)
		{
			Target = target;
		}

		public GameEntity Target { get; private set; }
	}
}
