using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
    /// <summary>
    /// Behaviour job that stops the character and plays one animation in place, turned towards the
    /// camera when one is given. The job is done when the animation completes; a looping job plays
    /// it again until the job is forced done.
    /// </summary>
    public class SpecialAnimationJob : IBehaviourJob
    {
        private readonly string _animationName;
        private readonly bool _loop;
        private readonly Camera _lookAtCamera;
        private IActorController _animator;
        private bool _done;
        private int _playCount;

        public SpecialAnimationJob(string animationName, bool loop, Camera lookAtCamera = null)
        {
            _animationName = animationName;
            _loop = loop;
            _lookAtCamera = lookAtCamera;
        }

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        public void Start(GameEntity entity, IActorController animator)
        {
            _animator = animator;
            _done = false;

            animator.StopMove();
            if (_lookAtCamera != null)
            {
                animator.SetLookAtPosition(_lookAtCamera.transform.position, 0f);
                animator.ForceTargetRotation();
            }

            Play();
            JobStarted = true;
        }

        public void Stop(GameEntity entity, IActorController animator)
        {
            if (!_done)
            {
                _done = true;
                animator.AbortCurrentAnimation();
            }
        }

        public bool IsDone(GameEntity entity, IActorController animator)
        {
            return _done || DoneForced;
        }

        public void Update(GameEntity entity, IActorController animator, float dtime)
        {
        }

        public Vector3 GetJobDirection()
        {
            if (_lookAtCamera == null || _animator == null)
            {
                return Vector3.zero;
            }

            return _lookAtCamera.transform.position - _animator.GetPosition();
        }

        // Each play has its own number, so the late callback of an aborted play cannot end a
        // later one.
        private void Play()
        {
            int play = ++_playCount;
            _animator.PlayAnimation(_animationName, result => OnAnimationComplete(play));
        }

        private void OnAnimationComplete(int play)
        {
            if (_done || play != _playCount)
            {
                return;
            }

            if (_loop && !DoneForced)
            {
                Play();
                return;
            }

            _done = true;
        }
    }
}
