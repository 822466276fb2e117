/*
 * Bus message that carries only its sender; it also exposes read-only employee and working-place
 * id properties.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Assets.Quatatia.Modules.Employees.Messages
{
	public class MissingWorkerMessage : MessageBase
	{
		public MissingWorkerMessage(object sender)
			: base(sender)
		{
		}

		public IEmployee Employee { get; private set; }

		public string WorkingPlaceId { get; private set; }
	}
}
