/*
 * Visual effect that can be parented to a transform and shown immediately.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects.Interfaces
{
    public interface IVisualEffect : IEffect
    {
        void SetParent (Transform parent);

        bool ShowImmediately
        {
            get;
            set;
        }
    }
}
