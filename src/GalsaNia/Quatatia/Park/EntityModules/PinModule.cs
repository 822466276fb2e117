/*
 * Lets a game entity show and hide map pins by publishing show, hide and hide-all messages on the
 * message bus. Before asking, it checks the render manager, so a pin already in the wanted state
 * is not requested again. When a pin config asks for it, showing, hiding or clicking a pin on a
 * building is mirrored onto the first employee assigned to one of its working-place assignment
 * modules, through that employee's own PinModule. A static counter tracks live instances, and
 * clearing the owner or finalizing the module clears or announces the removal of its pins.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Pins.Messages;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public class PinModule : IPinProvider, IGameEntityModule
    {
        private GameEntity _owner;

        /// <summary>
        /// Incremented in the constructor and decremented in the finalizer, so it counts modules
        /// created but not yet finalized.
        /// </summary>
        public static int InstanceCount = 0;
        private IInstanceManager _instanceManager;
        private IMessageBus _messageBus;

        public PinModule(IMessageBus messageBus, IInstanceManager instanceManager)
        {
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            InstanceCount++;
        }

        ~PinModule()
        {
            InstanceCount--;
            _messageBus.Publish(new PinProviderRemovedMessage(this));
        }

        #region IMapEntityModule Members

        public GameEntity Entity
        {
            get { return Owner; }
        }

        public void ShowPin(PinConfig config)
        {
            // In a park that is not the player's own, a pin is shown only if its config allows it;
            // otherwise any visible copy is hidden instead.
            if (!_instanceManager.Current.IsOwn && !config.ShowInForeignPark)
            {
                HidePin(config);
                return;
            }

            // Stamped before the visibility check, so the config passed to the render manager and
            // to the message names this module as its provider.
            config.PinProvider = this;
            if (!PinUIRenderManager.Instance.IsPinVisible(config))
            {
                _messageBus.Publish(new ShowPinMessage(this, config));
            }
            if (config.SpawnPinsForAssignedEmployees && Owner.HasModule<WorkingPlaceAssignmentModule>())
            {
                // Only the first assignment module that has at least one employee is used, and
                // only its first employee gets the mirrored pin.
                var assignmentModule = Owner.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(e => e.CurrentAssignedEmployees.Count() > 0);
                if (assignmentModule != null)
                {
                    var item = assignmentModule.CurrentAssignedEmployees.First();
                    if (item != null)
                    {
                        // The employee gets a bubble-style copy, and clearing
                        // SpawnPinsForAssignedEmployees on it stops the employee's ShowPin from
                        // mirroring the pin any further.
                        var bubble = config.GetCopy();
                        bubble.PinBaseType = PinBaseType.Bubble;
                        bubble.ShowOnScreen = false;
                        bubble.ShowOffSceen = true;
                        bubble.RemoveOnClick = false;
                        bubble.Depth = 1;
                        bubble.SpawnPinsForAssignedEmployees = false;

                        item.Owner.GetModule<PinModule>().ShowPin(bubble);
                    }
                }
            }
        }

        public virtual void PinClicked(PinConfig config)
        {
            if (config.SpawnPinsForAssignedEmployees && Owner.HasModule<WorkingPlaceAssignmentModule>())
            {
                // This takes the first assignment module whether or not it has employees, and
                // hides an unmodified copy of the config rather than the bubble variant.
                var item = Owner.GetModule<WorkingPlaceAssignmentModule>().CurrentAssignedEmployees.FirstOrDefault();
                if (item != null)
                {
                    item.Owner.GetModule<PinModule>().HidePin(config.GetCopy());
                }
            }
            // Handlers are copied to an array first, so the loop does not enumerate the owner's
            // modules live while the handlers run.
            var handlers = Owner.GetModules<IPinActionHandler>().ToArray();
            foreach (var handler in handlers)
            {
                handler.CommitPinAction(config);
            }

            if (config.RemoveOnClick)
            {
                HidePin(config);
            }
        }

        public virtual void HidePin(PinConfig config)
        {
            config.PinProvider = this;
            if (PinUIRenderManager.Instance.IsPinVisible(config))
            {
                _messageBus.Publish(new HidePinMessage(this, config));
            }
            // Mirrors ShowPin: the same employee's bubble copy is hidden, built with the same
            // field changes except RemoveOnClick, which keeps the config's value.
            if (Owner != null && config.SpawnPinsForAssignedEmployees && Owner.HasModule<WorkingPlaceAssignmentModule>())
            {
                var assignmentModule = Owner.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(e => e.CurrentAssignedEmployees.Count() > 0);
                if (assignmentModule != null)
                {
                    var item = assignmentModule.CurrentAssignedEmployees.First();
                    if (item != null)
                    {
                        var bubble = config.GetCopy();
                        bubble.PinBaseType = PinBaseType.Bubble;
                        bubble.ShowOnScreen = false;
                        bubble.ShowOffSceen = true;
                        bubble.Depth = 1;
                        bubble.SpawnPinsForAssignedEmployees = false;

                        item.Owner.GetModule<PinModule>().HidePin(bubble);
                    }
                }
            }
        }

        public virtual void HideAllPins()
        {
            _messageBus.Publish(new HideAllPinsMessage(this, this));
        }

        public GameEntity Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
                // Detaching the module from its entity by setting Owner to null clears all of its
                // pins.
                if (_owner == null)
                {
                    HideAllPins();
                }
            }
        }

        #endregion IMapEntityModule Members
    }
}
