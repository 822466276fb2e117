using System.Collections.Generic;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Paths;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
    /// <summary>
    /// Keeps an assigned employee at work once it has arrived: at a working place with animation
    /// spots it strolls between the spots, at a hunting target it hunts the animal, elsewhere it
    /// plays the work animation in place.
    /// </summary>
    public class WorkingBehaviour : IAgentBehaviour
    {
        private readonly PathNetwork _pathNetwork;

        public WorkingBehaviour(PathNetwork pathNetwork)
        {
            _pathNetwork = pathNetwork;
        }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IActorController ctrl)
        {
            EmployeeDataProvider employee = Owner.GetModule<EmployeeDataProvider>();
            if (employee == null || !employee.IsWorking || employee.WalkingToAssignment)
            {
                return;
            }

            GameEntity workingPlace = employee.CurrentAssignment.Owner;
            WorkingPlacePathModule pathModule = workingPlace != null ? workingPlace.GetModule<WorkingPlacePathModule>() : null;
            if (employee.CurrentAssignment.WorkingPlace is HuntingTarget)
            {
                AnimationJobs.Enqueue(new HuntingJob(employee, _pathNetwork));
            }
            else if (pathModule != null && pathModule.GetFreeAnimationSpot(employee.CurrentAssignment.WorkingPlaceType) != null)
            {
                AnimationJobs.Enqueue(new EmployeeStrollAndWorkJob(employee, _pathNetwork));
            }
            else
            {
                AnimationJobs.Enqueue(new EmployeeWorkAnimationJob(employee));
            }
        }

        public void ResetTime()
        {
        }
    }
}
