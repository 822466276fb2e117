using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    /// <summary>
    /// Lets an entity wobble when it is tapped: its game object's scale gets a short punch of the
    /// given magnitude that dies away within the duration.
    /// </summary>
    public class GameEntityWobbleModule : IGameEntityModule
    {
        private readonly Vector3 _magnitude;
        private readonly float _duration;

        public GameEntityWobbleModule(Vector3 magnitude, float duration)
        {
            _magnitude = magnitude;
            _duration = duration;
        }

        public GameEntity Owner { get; set; }

        /// <summary>
        /// A wobble still running on the object is stopped first, so taps do not add up.
        /// </summary>
        public void Play(GameObject target)
        {
            if (target == null)
            {
                return;
            }

            iTween.Stop(target);
            iTween.PunchScale(target, iTween.Hash("amount", _magnitude, "time", _duration));
        }
    }
}
