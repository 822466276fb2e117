/*
 * Fires the task trigger each time a BuildingChargedMessage is published. The subscription is
 * handed to AddSubscription so the base trigger keeps it.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Extensions.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Extensions.Tasks
{
    public class ChargedTrigger : BaseTaskTrigger
    {
        public ChargedTrigger(IMessageBus bus)
        {
            AddSubscription(bus.Subscribe<BuildingChargedMessage>(OnChargedChanged));
        }

        private void OnChargedChanged(BuildingChargedMessage msg)
        {
            Trigger();
        }
    }
}
