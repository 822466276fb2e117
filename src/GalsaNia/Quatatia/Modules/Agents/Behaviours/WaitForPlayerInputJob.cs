/*
 * Start halts the actor, faces the main camera if there is one and plays the player-order idle.
 * The job then waits until it is forced to end or the EmployeeBehaviour it was given is no longer
 * selected. Stop puts the activity back to "default".
 */
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
    /// <summary>
    /// Behaviour job of a selected employee: it stops, turns to the camera and waits for the
    /// player's order until it is no longer selected.
    /// </summary>
    public class WaitForPlayerInputJob : IBehaviourJob
    {
        /// <summary>
        /// Read on each IsDone, so deselecting the employee ends the job on the next check.
        /// </summary>
        private readonly EmployeeBehaviour _behaviour;

        public WaitForPlayerInputJob(EmployeeBehaviour behaviour)
        {
            _behaviour = behaviour;
        }

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        public void Start(GameEntity entity, IActorController animator)
        {
            animator.StopMove();
            // Without a main camera the actor keeps its facing.
            if (Camera.main != null)
            {
                animator.SetLookAtPosition(Camera.main.transform.position, 0f);
            }
            animator.SetActivity("idle_PlayerOrder");
            JobStarted = true;
        }

        public void Stop(GameEntity entity, IActorController animator)
        {
            animator.SetActivity("default");
        }

        public bool IsDone(GameEntity entity, IActorController animator)
        {
            // Nothing happens in Update; the job ends only through DoneForced or deselection.
            return DoneForced || !_behaviour.Selected;
        }

        public void Update(GameEntity entity, IActorController animator, float dtime)
        {
        }

        public Vector3 GetJobDirection()
        {
            // Returns the camera's position itself, or zero when no main camera exists.
            return Camera.main != null ? Camera.main.transform.position : Vector3.zero;
        }
    }
}
