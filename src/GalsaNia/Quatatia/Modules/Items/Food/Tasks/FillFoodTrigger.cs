/*
 * Makes the fill-food task re-check itself: every FoodChangedMessage on the bus calls Trigger,
 * with the subscription held through the base class's AddSubscription.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Items.Food.Tasks
{
    public class FillFoodTrigger : BaseTaskTrigger
    {
        public FillFoodTrigger(IMessageBus bus)
        {
            AddSubscription(bus.Subscribe<FoodChangedMessage>(OnFoodChanged));
        }

        private void OnFoodChanged(FoodChangedMessage msg)
        {
            Trigger();
        }
    }
}
