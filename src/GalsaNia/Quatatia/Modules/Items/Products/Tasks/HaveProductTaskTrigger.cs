/*
 * Calls Trigger on every ProductsChangedMessage, whichever product changed, through a subscription
 * registered with AddSubscription.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
    using GalsaNia.Quatatia.Modules.Tasks.Trigger;
    using GalsaNia.Core.Messages;

    public class HaveProductTaskTrigger : BaseTaskTrigger
    {
        public HaveProductTaskTrigger(IMessageBus bus)
        {
            AddSubscription(bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));
        }

        private void OnProductsChanged(ProductsChangedMessage msg)
        {
            Trigger();
        }
    }
}
