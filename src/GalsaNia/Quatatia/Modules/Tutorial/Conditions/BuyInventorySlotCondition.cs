/*
 * Raises Progress for each InventorySlotBoughtMessage, whatever slot was bought, and once in Init
 * when an employee already qualifies.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Service;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class BuyInventorySlotCondition : TutorialCondition
	{
		public BuyInventorySlotCondition(int id, IMessageBus bus)
			: base(id, bus, 1)
		{ }

		public override void InitParam(IGraphSerializer param)
		{
		}

		protected override void Init()
		{
			Subscribed(_bus.Subscribe<InventorySlotBoughtMessage>(OnSlotBought));

            // Qualifying means more than one unlocked slot accepting Tool: an employee with two
            // such slots counts (2 > 1), but one with a single unlocked tool slot and a locked one
            // does not.
            bool userBucketSlot = ServiceLocator.Instance.GetService<IEmployeeManager>().GetEmployees().Any(e => e.Inventory.Slots.Count(slot => slot.Categories.Contains(ProductCategory.Tool) && !slot.Locked) > 1);

            if(userBucketSlot){
                Progress ++;
            }
		}

		protected override void Deinit()
		{}

		private void OnSlotBought(InventorySlotBoughtMessage msg)
		{
            Progress++;
		}
	}
}
