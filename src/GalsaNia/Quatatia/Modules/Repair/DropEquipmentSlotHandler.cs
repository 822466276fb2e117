/*
 * Drop handler for dragged repair slot data that accepts every drop, since MayDrop always returns
 * true.
 */
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Repair
{
	public class DropEquipmentSlotHandler:DropHandler<RepairSlotData>
	{
		public DropEquipmentSlotHandler ()
		{
		}

		protected override bool MayDrop (RepairSlotData droppedObject)
		{
			return true;
		}
	}
}
