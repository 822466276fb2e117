using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours
{
    /// <summary>
    /// The player's side of an employee's behaviour: while the employee is selected it waits for
    /// an order, and MoveTo sends it walking to a cell at once.
    /// </summary>
    public class EmployeeBehaviour : IAgentBehaviour
    {
        private readonly PathNetwork _pathNetwork;
        private GameEntity _owner;

        public EmployeeBehaviour(PathNetwork pathNetwork, IMessageBus messageBus)
        {
            _pathNetwork = pathNetwork;
        }

        /// <summary>
        /// A selected employee stands still and waits; deselecting ends the waiting.
        /// </summary>
        public bool Selected { get; set; }

        public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime, IActorController ctrl)
        {
            _owner = Owner;
            if (Selected)
            {
                AnimationJobs.Enqueue(new WaitForPlayerInputJob(this));
            }
        }

        public void ResetTime()
        {
        }

        /// <summary>
        /// Sends the employee walking from its cell to the target, dropping what it does now.
        /// Returns false, and starts nothing, when the target cannot be reached; otherwise one of
        /// the callbacks follows when the walk ends.
        /// </summary>
        public bool MoveTo(Cell from, Cell to, PathNetwork.PathGroups pathGroups, EntityReachedTarget onReached = null, JobAborted onAborted = null)
        {
            if (!WalkJob.HasPath(_pathNetwork, from, to, pathGroups))
            {
                return false;
            }

            GameEntity owner = GetOwner();
            if (owner == null || !owner.HasModule<AgentModule>())
            {
                return false;
            }

            owner.GetModule<AgentModule>().AddBehaviourJob(new WalkJob(_pathNetwork, to, pathGroups, onReached, onAborted), true);
            return true;
        }

        /// <summary>
        /// The employee this behaviour belongs to. It is known from the first time the behaviour
        /// was asked for jobs; before that it is looked up among the park's employees.
        /// </summary>
        private GameEntity GetOwner()
        {
            if (_owner == null)
            {
                IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
                _owner = instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES)
                    .FirstOrDefault(entity => entity.HasModule<AgentModule>() && entity.GetModule<AgentModule>().GetBehaviour<EmployeeBehaviour>() == this);
            }
            return _owner;
        }
    }
}
