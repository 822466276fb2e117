/*
 * Calls TimedUpdate on each registered updatable at every Update, holding each instance only once,
 * and drops any that returns false.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Application
{
    public class ApplicationUpdater : IUpdater
    {
        private readonly List<IUpdatable> _updatables = new List<IUpdatable>();

        public void AddUpdatable(IUpdatable updatable)
        {
            if (!_updatables.Contains(updatable))
            {
                _updatables.Add(updatable);
            }
        }

        public void Update(float dtime)
        {
            // A copy, so updatables added during this update start with the next one.
            foreach (var updatable in _updatables.ToArray())
            {
                if (!updatable.TimedUpdate(dtime))
                {
                    // False means the updatable is done: it is removed and not called again unless
                    // it is added again.
                    _updatables.Remove(updatable);
                }
            }
        }
    }
}
