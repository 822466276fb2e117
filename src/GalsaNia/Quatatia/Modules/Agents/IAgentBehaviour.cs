/*
 * A behaviour that fills a given job queue for its owner from elapsed time and an actor
 * controller, and can reset its time.
 */
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
    public interface IAgentBehaviour
    {
        void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IActorController ctrl);
        void ResetTime();
    }
}
