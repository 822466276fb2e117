/*
 * A base for visual effects: subclasses implement Start and call OnDone when they finish, which
 * fires the single callback registered through SetOnDoneCallback, if any. Setting a new callback
 * replaces the earlier one. SetParent and ShowImmediately only store values for subclasses or
 * callers to read.
 */
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{

    public abstract class AbstractVisualEffect : IVisualEffect
    {

        private OnEffectDone _onDone;

        public Transform Parent { get; private set; }

        public bool ShowImmediately { get; set; }

        public abstract void Start();

        public void SetOnDoneCallback(OnEffectDone onDone)
        {
            _onDone = onDone;
        }

        protected void OnDone()
        {
            if (_onDone != null)
            {
                _onDone();
            }
        }

        public void SetParent(Transform parent)
        {
            Parent = parent;
        }
    }
}
