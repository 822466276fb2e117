/*
 * Bundles one park's entity manager, park manager and path network, with a flag marking the
 * player's own park. Dispose releases the entity manager and path network once, following the
 * standard dispose pattern with a finalizer fallback.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using System;

namespace GalsaNia.Quatatia.Park
{
    public class Instance : IDisposable
    {
        [NonSerialized]
        bool _disposed;

        public Instance(IEntityManager entityManager, IParkManager parkManager, PathNetwork pathNetwork, bool isOwn)
        {
            IsOwn = isOwn;
            EntityManager = entityManager;
            ParkManager = parkManager;
            PathNetwork = pathNetwork;
        }

        /// <summary>
        /// Gets the Entity Manager.
        /// </summary>
        /// <value>The Entity Manager.</value>
        public IEntityManager EntityManager
        {
            get;
            private set;
        }

        public IParkManager ParkManager
        {
            get;
            private set;
        }

        public PathNetwork PathNetwork
        {
            get;
            private set;
        }

        public bool IsOwn
        {
            get;
            private set;
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <param name="explicitCall">If true, call from user code, not from garbage collector</param>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
            {
                return;
            }

            // Managed members are released only on an explicit call, because on the finalizer path
            // they may already be finalized. The cast throws if the entity manager does not
            // implement IDisposable.
            if (explicitCall)
            {
                ((IDisposable)EntityManager).Dispose();
                PathNetwork.Dispose();
            }

            // Set on both paths so a later Dispose or the finalizer does nothing.
            _disposed = true;
        }

        ~Instance()
        {
            Dispose(false);
        }
    }
}
