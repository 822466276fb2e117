/*
 * Carries only its sender; it has no payload of its own.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Extensions.Messages
{
	public class BuildingChargedMessage : MessageBase
	{
		public BuildingChargedMessage(object sender) : base(sender)
		{

		}
	}
}
