/*
 * Base for services. A subclass starts in InitializeSelf, sets IsInitializedSelf when ready, and
 * registers bus subscriptions so that DeInitialize disposes them. IsInitialized combines that flag
 * with the Dependencies, which the initializer also checks before picking the service.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    public abstract class InitializableService : IInitializable
    {
        protected readonly IMessageBus _bus;

        private readonly List<MessageSubscriptionToken> _subscriptionsForCleanup = new List<MessageSubscriptionToken>();

        protected InitializableService(IMessageBus bus)
        {
            _bus = bus;
        }

        public virtual InitPriority Priority
        {
            get { return InitPriority.Normal; }
        }

        public virtual int PriorityNum
        {
            // Defaults to the enum's numeric value; override it to order services more finely than
            // Priority allows.
            get { return (int)Priority; }
        }

        // Set by the service itself once its data is there, which may be long after InitializeSelf
        // returned (e.g. when a server answer arrives).
        protected bool IsInitializedSelf { get; set; }

        public bool IsInitialized
        {
            // A service that is done itself but has an unfinished dependency still reads as not
            // initialized.
            get { return IsInitializedSelf && DependenciesInitialized; }
        }

        internal bool DependenciesInitialized
        {
            get { return Dependencies.All(dependency => dependency.IsInitialized); }
        }

        protected virtual IEnumerable<IInitializable> Dependencies
        {
            get { return Enumerable.Empty<IInitializable>(); }
        }

        public void Initialize()
        {
            InitializeSelf();
        }

        public void DeInitialize()
        {
            // The service's own teardown runs before its subscriptions are disposed, and the flag
            // is cleared last, so Initialize can run again.
            DeInitializeSelf();

            foreach (var token in _subscriptionsForCleanup)
            {
                token.Dispose();
            }
            _subscriptionsForCleanup.Clear();

            IsInitializedSelf = false;
        }

        protected abstract void InitializeSelf();

        protected abstract void DeInitializeSelf();

        protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
        {
            _subscriptionsForCleanup.Add(token);
        }
    }
}
