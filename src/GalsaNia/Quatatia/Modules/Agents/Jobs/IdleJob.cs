using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
    /// <summary>
    /// Behaviour job that keeps the character standing where it is, in its default activity.
    /// Without a duration it holds until the job is cancelled, e.g. while the gathering place it
    /// stands on is moved.
    /// </summary>
    public class IdleJob : IBehaviourJob
    {
        private readonly float _duration;
        private float _time;

        public IdleJob() : this(float.PositiveInfinity)
        {
        }

        public IdleJob(float duration)
        {
            _duration = duration;
        }

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        public void Start(GameEntity entity, IActorController animator)
        {
            _time = 0f;
            animator.StopMove();
            animator.SetActivity("default");
            JobStarted = true;
        }

        public void Stop(GameEntity entity, IActorController animator)
        {
        }

        public bool IsDone(GameEntity entity, IActorController animator)
        {
            return DoneForced || _time >= _duration;
        }

        public void Update(GameEntity entity, IActorController animator, float dtime)
        {
            _time += dtime;
        }

        public Vector3 GetJobDirection()
        {
            return Vector3.zero;
        }
    }
}
