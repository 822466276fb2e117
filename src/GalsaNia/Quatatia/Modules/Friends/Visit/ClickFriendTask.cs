/*
 * A friend-visit task that is completed by clicking its game entity while in a park that is not
 * the user's own. A click there marks the task done, raises DoneChanged and runs the optional
 * callback, while clicks in the own park are ignored. Focus asks the view to move to the entity's
 * cell through a FocusMessage. Clone makes a copy sharing the entity, callback and bus.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.Friends.Visit
{
    public class ClickFriendTask : IFriendTask, IEntityClickedModule
    {
        private GameEntity _entity;
        private OnClickDelegate _onClick;

        public event EventHandler DoneChangedInvoker;
        public GameEntity Entity { get { return _entity; } }

        /// <summary>
        /// The add and remove accessors forward to DoneChangedInvoker, so handlers added either way
        /// are raised by OnDoneChanged.
        /// </summary>
        public event EventHandler DoneChanged
        {
            add { DoneChangedInvoker += value; }
            remove { DoneChangedInvoker -= value; }
        }

        private bool _done;
        private IMessageBus _messageBus;

        public bool Done
        {
            get { return _done; }
            set
            {
                // Setting the same value again raises no event.
                if (_done == value)
                    return;
                _done = value;
                OnDoneChanged();
            }
        }

        private void OnDoneChanged()
        {
            var handler = DoneChangedInvoker;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public ClickFriendTask(IMessageBus bus, GameEntity entity, OnClickDelegate onClick = null)
        {
            _messageBus = bus;
            _entity = entity;
            _onClick = onClick;
        }

        /// <summary>
        /// Used only by Clone, which sets the fields directly.
        /// </summary>
        private ClickFriendTask() { }

        public void Activate()
        {
            
        }

        public void Focus()
        {
            _messageBus.Publish(new FocusMessage(Entity.Spatial.Cell, this, true));
        }

        /// <summary>
        /// Copies the done flag but no event handlers, because those stay on the original's
        /// DoneChangedInvoker.
        /// </summary>
        public IFriendTask Clone()
        {
            return new ClickFriendTask
            {
	            _done = _done,
	            _entity = _entity,
	            _onClick = _onClick,
                _messageBus = _messageBus
            };
        }

        /// <summary>
        /// Returns true only outside the own park when a callback exists. Done becomes true there
        /// even without a callback, in which case false is returned.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if (!ownPark)
            {
                Done = true;
                if (_onClick != null)
                {
                    _onClick();
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return true; }
        }

        public Type ContextMenu { get { return null; } }

        public delegate void OnClickDelegate();
    }
}
