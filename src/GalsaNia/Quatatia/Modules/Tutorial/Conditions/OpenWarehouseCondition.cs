/*
 * Counts warehouse openings: each WarehouseOpenedMessage adds one to Progress, and InitParam reads
 * no parameters.
 */
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class OpenWarehouseCondition : TutorialCondition
    {
        public OpenWarehouseCondition( int id, IMessageBus bus ) : base( id, bus, 1 ) { }

        public override void InitParam( IGraphSerializer param ) {}

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<WarehouseOpenedMessage>(OnWarhouseOpened));

            // Reads the widget's state at activation, so a warehouse that is already open counts
            // without waiting for a new opening message.
            if (WarehouseWidget.Instance.IsWarehouseOpened)
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }

        private void OnWarhouseOpened(WarehouseOpenedMessage msg)
        {
            Progress++;
        }
    }
}
