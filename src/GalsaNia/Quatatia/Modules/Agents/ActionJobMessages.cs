/*
 * Delegates for a reached target and an aborted job, and a behaviour job contract that starts,
 * updates with elapsed time, reports whether it is done and stops, each call given the entity and
 * its actor controller. DoneForced and JobStarted are settable flags.
 */
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
    public delegate void EntityReachedTarget();

    public delegate void JobAborted();


    public interface IBehaviourJob
    {
        void Start(GameEntity entity, IActorController animator);

        void Stop(GameEntity entity, IActorController animator);

        bool IsDone(GameEntity entity, IActorController animator);

        void Update(GameEntity entity, IActorController animator, float dtime);

        Vector3 GetJobDirection();

        bool DoneForced { get; set; }

        bool JobStarted { get; set; }
    }

}
