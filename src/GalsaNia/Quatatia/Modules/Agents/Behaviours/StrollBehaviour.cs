/*
 * Each FillQueue call queues at most one walk to a random free cell within five cells, followed by
 * a 3 to 8 second idle. The behaviour keeps no state of its own.
 */
using System.Collections.Generic;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
    /// <summary>
    /// Lets a character wander: it walks to a random free cell nearby, stands there for a few
    /// seconds and then picks the next cell.
    /// </summary>
    public class StrollBehaviour : IAgentBehaviour
    {
        private const int StrollDistance = 5;

        private readonly PathNetwork _pathNetwork;

        public StrollBehaviour(PathNetwork pathNetwork)
        {
            _pathNetwork = pathNetwork;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IActorController ctrl)
        {
            Cell start = Owner.Spatial.Cell;
            // An entity without a cell skips the walk but still idles.
            if (start != null)
            {
                Cell target = _pathNetwork.GetRandomFreeCell(PathNetwork.PathGroups.UnassignedDudes, start, StrollDistance);
                // The path check keeps an unreachable cell from becoming a WalkJob.
                if (target != null && WalkJob.HasPath(_pathNetwork, start, target, PathNetwork.PathGroups.UnassignedDudes))
                {
                    AnimationJobs.Enqueue(new WalkJob(_pathNetwork, target, PathNetwork.PathGroups.UnassignedDudes));
                }
            }
            // Queued on every call, so the queue never stays empty after FillQueue.
            AnimationJobs.Enqueue(new IdleJob(Random.Range(3f, 8f)));
        }

        public void ResetTime()
        {
        }
    }
}
