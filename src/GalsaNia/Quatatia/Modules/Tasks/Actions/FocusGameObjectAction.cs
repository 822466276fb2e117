/*
 * Task action that publishes the FocusMessage it was built with each time Do is called.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.Utils;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Tasks.Actions {
    public class FocusGameObjectAction : ITaskAction {

        private IMessageBus _bus;
        private FocusMessage _message;

        public FocusGameObjectAction (FocusMessage message, IMessageBus bus) {
            _message = message;
            _bus = bus;
        }

        /// <summary>
        /// The same message instance is published on every call.
        /// </summary>
        public void Do () {
            _bus.Publish (_message);
        }
    }
}
