/*
 * Called to fill an idle employee's job queue, only while it has no assignment and is not walking
 * to one. The employee's current gathering place is kept while valid; otherwise FindGatheringPlace
 * scans the finished buildings and the result is stored on the employee. A place gives one
 * GatheringJob on one of its spots. Without a place, the stroll fallback queues a walk only when a
 * path exists, and always queues an idle.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
    /// <summary>
    /// What an employee without work does: it goes to a free spot of a gathering place (its own,
    /// else any finished building's) and spends some time there; with none free it strolls to a
    /// free cell nearby and stands there for a few seconds.
    /// </summary>
    public class GatheringBehaviour : IAgentBehaviour
    {
        /// <summary>
        /// Passed to GetRandomFreeCell as the range around the employee's cell.
        /// </summary>
        private const int StrollDistance = 5;

        private readonly PathNetwork _pathNetwork;

        public GatheringBehaviour(PathNetwork pathNetwork)
        {
            _pathNetwork = pathNetwork;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IActorController ctrl)
        {
            EmployeeDataProvider employee = Owner.GetModule<EmployeeDataProvider>();
            // Non-employees, assigned employees and employees heading to work get no jobs from
            // this behaviour.
            if (employee == null || employee.IsAssigned || employee.WalkingToAssignment)
            {
                return;
            }

            GatheringPlaceModule gatheringPlace = employee.CurrentGatheringPlace;
            // The stored place is dropped when it has lost its owner or has no free place left.
            if (gatheringPlace == null || gatheringPlace.Owner == null || !gatheringPlace.HasPlace())
            {
                gatheringPlace = FindGatheringPlace();
                // Stored even when null, so the next call searches again.
                employee.CurrentGatheringPlace = gatheringPlace;
            }

            if (gatheringPlace != null)
            {
                // Both branches reaching here saw HasPlace true; the spot itself is claimed only
                // when GatheringJob.Start runs.
                AnimationJobs.Enqueue(new GatheringJob(_pathNetwork, gatheringPlace.GetFreeAnimationSpot()));
                return;
            }

            Cell target = _pathNetwork.GetRandomFreeCell(PathNetwork.PathGroups.UnassignedDudes, Owner.Spatial.Cell, StrollDistance);
            // The walk is queued only when a path exists, so an unreachable cell gives just the
            // idle job.
            if (target != null && WalkJob.HasPath(_pathNetwork, Owner.Spatial.Cell, target, PathNetwork.PathGroups.UnassignedDudes))
            {
                AnimationJobs.Enqueue(new WalkJob(_pathNetwork, target, PathNetwork.PathGroups.UnassignedDudes));
            }
            // Always queued, so every call leaves at least one job; 3 to 8 seconds.
            AnimationJobs.Enqueue(new IdleJob(Random.Range(3f, 8f)));
        }

        public void ResetTime()
        {
        }

        private GatheringPlaceModule FindGatheringPlace()
        {
            IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            // The first matching building in the entity manager's order wins; buildings still
            // under construction are skipped.
            return instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS)
                .Where(building => building.CurrentState != GameEntityState.CONSTRUCTION)
                .Select(building => building.GetModule<GatheringPlaceModule>())
                .FirstOrDefault(place => place != null && place.HasPlace());
        }
    }
}
