/*
 * Base for tutorial conditions that count progress toward a target and report through two events.
 * Activate calls the subclass Init, which usually subscribes to bus messages and passes the tokens
 * to Subscribed. Incoming messages then raise Progress. Reaching the target sets Fulfilled, which
 * disposes every stored token, calls Deinit and then raises OnFullfilled.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ConditionEventArgs : EventArgs
    {
        public ConditionEventArgs(ICondition condition, int progress = 0)
        {
            Condition = condition;
            Progress = progress;
        }

        /// <summary>
        /// Gets the condition.
        /// </summary>
        /// <value>The condition.</value>
        public ICondition Condition { get; private set; }
        
        /// <summary>
        /// How many steps already fulfilled.
        /// </summary>
        public int Progress { get; private set; }
    }
    
    
    public abstract class TutorialCondition : ICondition
    {
        /// <summary>
        /// Progress count at which the condition becomes fulfilled. Subclasses may overwrite it
        /// while reading parameters.
        /// </summary>
        protected int _target;
        
        private int _progress;
        private bool _fulfilled;
        private bool _initialized;

        protected IMessageBus _bus;
        private List<MessageSubscriptionToken> _tokens;

        public TutorialCondition(int id, IMessageBus bus, int target = 1)
        {
            Id = id;
            _target = target;
            _bus = bus;
            _tokens = new List<MessageSubscriptionToken>();
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; private set; }

        public abstract void InitParam(IGraphSerializer param);

        /// <summary>
        /// Cancels other conditions after this once was fulfilled.
        /// </summary>
        public bool CancelOtherConditions { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>The progress.</value>
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // With a target of 3, raising Progress to 1 and then 2 fires OnProgress each time,
                // while reaching 3 sets Fulfilled and fires no progress event. Lowering Progress,
                // or setting the same value, fires nothing.
                var oldProgress = _progress;
                _progress = value;

                if (_progress >= _target)
                {
                    Fulfilled = true;
                }
                else if (OnProgress != null && _progress > oldProgress)
                {
                    FireProgress();
                }
            }
        }

        protected void FireProgress()
        {
            if (OnProgress != null)
            {
                OnProgress(this, new ConditionEventArgs(this, _progress));
            }
        }

        /// <summary>
        /// Gets the fullfiled
        /// </summary>
        /// <value>The state.</value>
        public bool Fulfilled
        {
            get
            {
                return _fulfilled;
            }
            set
            {
                _fulfilled = value;
                if (_fulfilled)
                {
                    // Tear-down runs before the event fires, so handlers see the subscriptions
                    // already released.
                    Deinitialize();
                    if (OnFullfilled != null)
                    {
                        // The event arguments carry progress 0, not the count that was reached.
                        OnFullfilled(this, new ConditionEventArgs(this, 0));
                    }
                }
            }
        }

        protected abstract void Init();
        protected abstract void Deinit();

        public void Activate()
        {
            // The initialized flag stops a second Activate from subscribing twice. A condition
            // that is already fulfilled is not restarted.
            if(!this.Fulfilled && !_initialized)
                this.Initialize();
        }

        public event ConditionProgressed OnProgress;
        public event ConditionFullfilled OnFullfilled;

        public bool Optional { get; set; }

        private void Deinitialize()
        {
            _initialized = false;
            _tokens.ForEach(action => action.Dispose());
            _tokens.Clear();
            this.Deinit();
        }

        private void Initialize()
        {
            // The flag is set before Init because Init can raise Progress to the target at once.
            // The Deinitialize that follows then clears the flag again.
            _initialized = true;
            this.Init();
        }

        /// <summary>
        /// Tokens stored here are all disposed and cleared together when the condition is
        /// fulfilled.
        /// </summary>
        protected void Subscribed(MessageSubscriptionToken token)
        {
            _tokens.Add(token);
        }
    }
}
