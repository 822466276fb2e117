/*
 * When the warehouse already holds an entry for the task's product template, publishes a
 * WarehouseOpenMessage to open the panel; otherwise it falls back to the base ProductTaskAction.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
    using System.Linq;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Items.Products.Messages;

    public class EquipProductTaskAction : ProductTaskAction
    {
        private IWarehouseData _warehouse;

        public EquipProductTaskAction(IProductTemplate product, IMessageBus bus, IWarehouseData warehouse) : base(product, bus)
        {
            _warehouse = warehouse;
        }

        public override void Do()
        {
            // Matches any entry with this template by ==, without looking at its Count.
            if (_warehouse.Products.Any(up => up.ProductTemplate == _product))
            {
                _bus.Publish(new WarehouseOpenMessage(this));
            }
            else
            {
                base.Do();
            }
        }
    }
}
