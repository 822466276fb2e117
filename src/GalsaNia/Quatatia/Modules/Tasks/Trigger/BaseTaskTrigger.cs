/*
 * Base for task triggers. Subclasses register bus subscription tokens with AddSubscription and
 * call Trigger when their condition holds, which invokes OnTrigger only if a callback is set.
 * Remove disposes every registered token and clears the list, so a second call disposes nothing.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public abstract class BaseTaskTrigger : ITaskTrigger
    {
        private List<MessageSubscriptionToken> _subscriptionTokens;

        protected BaseTaskTrigger()
        {
        }

        #region ITaskTrigger

        public TriggerCallback OnTrigger { get; set; }
        #endregion ITaskTrigger

        protected void Trigger()
        {
            if (OnTrigger != null)
            {
                OnTrigger();
            }
        }

        protected void AddSubscription(MessageSubscriptionToken token)
        {
            // The token list is created on the first subscription.
            if (_subscriptionTokens == null)
            {
                _subscriptionTokens = new List<MessageSubscriptionToken>();
            }
            _subscriptionTokens.Add(token);
        }

        /// <summary>
        /// Virtual so that subclasses can release extra resources. Overrides must call the base
        /// method for the tokens to be disposed.
        /// </summary>
        public virtual void Remove()
        {
            if (_subscriptionTokens != null)
            {
                foreach(var token in _subscriptionTokens)
                {
                    token.Dispose();
                }
                _subscriptionTokens.Clear();
            }
        }
    }
}
