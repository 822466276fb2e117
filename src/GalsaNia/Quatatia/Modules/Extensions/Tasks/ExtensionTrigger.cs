/*
 * Fires the task trigger each time a ParkExtendedMessage is published, keeping the subscription
 * through AddSubscription.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Extensions.Tasks
{
    public class ExtensionTrigger : BaseTaskTrigger
    {
        public ExtensionTrigger(IMessageBus bus)
        {
            AddSubscription(bus.Subscribe<ParkExtendedMessage>(OnParkResized));
        }

        private void OnParkResized(ParkExtendedMessage msg)
        {
            Trigger();
        }
    }
}
