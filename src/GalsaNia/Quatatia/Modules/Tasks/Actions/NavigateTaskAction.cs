/*
 * Task action that publishes its prebuilt Navigate message on the bus each time Do runs.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
    public class NavigateTaskAction : ITaskAction
    {

        private IMessageBus _bus;
        private Navigate _message;
        
        public NavigateTaskAction (Navigate message, IMessageBus bus)
        {
            _message = message;
            _bus = bus;
        }
        
        /// <summary>
        /// Repeated calls publish the same instance.
        /// </summary>
        public void Do ()
        {
            _bus.Publish (_message);
        }
    }
}
