using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// An animation controller that follows another one, e.g. a tool or a working place that
    /// moves along with the employee using it: whenever the master starts a clip, the slave plays
    /// its own clip of the same name. Slaving ends with AbortAnimationSlaving.
    /// </summary>
    public class SlaveAutoAnimationController : AutoAnimationController
    {
        private AutoAnimationController _master;
        private AutoAnimationPlaybackItem _followedItem;

        public AutoAnimationController Master
        {
            get { return _master; }
        }

        public void SetMasterController(AutoAnimationController master)
        {
            _master = master;
            _followedItem = null;
        }

        public void AbortAnimationSlaving()
        {
            _master = null;
            _followedItem = null;
        }

        /// <summary>
        /// Starts the slave's clip of the given master item at once, dropping what the slave is
        /// playing, so both run side by side from now on.
        /// </summary>
        public void Sync(AutoAnimationPlaybackItem masterItem)
        {
            _followedItem = masterItem;
            if (masterItem != null && GetClip(masterItem.Name) != null)
            {
                AbortCurrentAnimation(0f);
                PlayAnimation(masterItem.Name);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (_master == null)
            {
                return;
            }

            AutoAnimationPlaybackItem current = _master.CurrentPlaybackItem;
            if (current != null && current != _followedItem)
            {
                Sync(current);
            }
        }
    }
}
