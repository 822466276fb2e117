/*
 * Behaviour job that walks a working employee between free animation spots of its current working
 * place. It plays each spot's activity for a random 10 to 19 whole seconds, then picks another
 * spot. Start, and each expired work period, call MoveToNextJob. That method claims a spot, plans
 * a grid path to the cell one unit short of it, and hands the path to the actor controller. The
 * OnJobReached callback marks arrival and zeroes the timer, so the next Update starts the spot's
 * activity. The job ends, releasing its spot, once the employee stops working or DoneForced is
 * set.
 */
using System;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeStrollAndWorkJob : IBehaviourJob
    {
        private bool _done;
        private EmployeeDataProvider _employee;
        private WorkingPlacePathModule _pathModule;
        private GalsaNia.Quatatia.Modules.Paths.PathNetwork _pathNetwork;

        public bool JobStarted { get; set; }
        public bool DoneForced { get; set; }
        public string ForcedNextAnimation { get; set; }

        private bool _workingSpotReached = false;
        private float _workTime = 0f;
        private float _targetWorkTime = 0f;
        private AnimationSpotComponent _currentSpot = null;
        private IActorController _animator;

        /// <summary>
        /// The employee must already have a current assignment whose owner carries a
        /// WorkingPlacePathModule, since both are read here.
        /// </summary>
        public EmployeeStrollAndWorkJob(EmployeeDataProvider employee, PathNetwork pathNetwork)
        {
            _pathNetwork = pathNetwork;
            _employee = employee;
            _pathModule = _employee.CurrentAssignment.Owner.GetModule<WorkingPlacePathModule>();

            JobStarted = false;
        }

        public virtual void Start(GameEntity entity, IActorController animator)
        {
            MoveToNextJob(animator);

            JobStarted = true;
            _animator = animator;
        }

        /// <summary>
        /// Frees the claimed spot so other employees can take it, and resets the animation to
        /// "default".
        /// </summary>
        public void Stop(GameEntity entity, IActorController animator)
        {
            if (_currentSpot != null)
            {
                _currentSpot.Occupied = false;
            }

            animator.SetActivity("default");

            _animator = animator;
        }

        public virtual bool IsDone(GameEntity entity, IActorController animator)
        {
            return _done || DoneForced;
        }

        public virtual void Update(GameEntity entity, IActorController animator, float dtime)
        {
            _animator = animator;

            // Mirrors the animated position back to the grid entity; world z is negated to get the
            // grid Y coordinate, the same convention used for cell centers below.
            entity.Spatial.MoveTo(animator.GetPosition().x, -animator.GetPosition().z);

            if (!_employee.IsWorking)
            {
                _done = true;

                if (_currentSpot != null)
                {
                    _currentSpot.Occupied = false;
                }

                return;
            }

            //Currently working, so we set the activity of the spot.
            if (_currentSpot != null && _workingSpotReached && _workTime == 0)
            {
                animator.SetActivity(_currentSpot.Activity);
                animator.SetLookAtPosition(_currentSpot.LookAtPosition, 0);

                if (_currentSpot.AnimationSlave)
                {
                    _employee.CurrentAssignment.InitializeSlaveAnimations();
                }
            }

            _workTime += dtime;

            // Also retries every frame while no spot has ever been claimed.
            if ((_workingSpotReached && _workTime > _targetWorkTime) || _currentSpot == null)
            {
                MoveToNextJob(animator);
            }
        }

        public Vector3 GetJobDirection()
        {
            return Vector3.zero;
        }

        private void MoveToNextJob(IActorController animator)
        {
            _animator = animator;

            // Random.Range with int arguments excludes the maximum, so the stay lasts a whole
            // number of seconds from 10 to 19.
            _targetWorkTime = UnityEngine.Random.Range(10, 20);
            var newSpot = _pathModule.GetFreeAnimationSpot(_employee.CurrentAssignment.WorkingPlaceType);

            // With no free spot, the current spot stays claimed and counts as reached with zero
            // work time. Its activity is re-applied and a new search follows after the new target
            // time; with no spot at all, Update searches again next frame.
            if (newSpot == null)
            {
                _workingSpotReached = true;
                _workTime = 0;
                return;
            }

            if (_currentSpot != null)
            {
                _currentSpot.Occupied = false;
            }

            _currentSpot = newSpot;
            // The old spot is released before the new one is tied to this employee's owner entity
            // and marked occupied.
            _currentSpot.Stonie = _employee.Owner;
            _currentSpot.Occupied = true;
            _workingSpotReached = false;

            var positionCell = _pathNetwork.IsCellBlocked(_employee.Owner.Spatial.Cell, PathNetwork.PathGroups.AllDudes)
                ? _pathNetwork.GetNextFreeCell(_employee.Owner.Spatial.Cell, PathNetwork.PathGroups.AllDudes)
                : _employee.Owner.Spatial.Cell;

            // The cell from the first step is tested again; if it is still blocked, it is moved
            // once more to the next free cell.
            if (_pathNetwork.IsCellBlocked(positionCell, PathNetwork.PathGroups.AllDudes))
            {
                positionCell = _pathNetwork.GetNextFreeCell(positionCell, PathNetwork.PathGroups.AllDudes);
            }

            // Example: employee cell (2,3) gives (2.5,0,-3.5). A spot at (5.5,0,-3.5) gives diff
            // (3,0,0), so the destination is (4.5,0,-3.5). Rounding 4.0 and 3.0 gives destination
            // cell (4,3), the cell just before the spot on the line from the employee.
            var positionCentered = new Vector3(positionCell.X + 0.5f, 0, -(positionCell.Y + 0.5f));

            var spotCenter = _currentSpot.Position;
            var diff = spotCenter - positionCentered;
            var destination = _currentSpot.Position - diff.normalized;

            var destinationCell = Cell.GetCell(Mathf.RoundToInt(destination.x - 0.5f), Mathf.RoundToInt(-destination.z - 0.5f));

            destinationCell = _pathNetwork.IsCellBlocked(destinationCell, PathNetwork.PathGroups.AllDudes)
                ? _pathNetwork.GetNextFreeCell(destinationCell, PathNetwork.PathGroups.AllDudes)
                : destinationCell;

            var foundPath = _pathNetwork.FindPath(positionCell, destinationCell, PathNetwork.PathGroups.AllDudes);
            var path = new Path();

            // Each path node is converted to its cell-center world position, using the same
            // negated-Y convention.
            foreach (var node in foundPath)
            {
                path.JoinFront(new Vector3(node.X + 0.5f, 0, -(node.Y + 0.5f)));
            }

            animator.MoveOnPath(path, 0, OnJobReached);
            // The spot's own position becomes the target that OnJobReached later forces the actor
            // onto.
            animator.SetTargetPosition(_currentSpot.Position);
        }

        private void OnJobReached(MotionActionResult result)
        {
            Debug.Log("[Uptest] Job Reached");
            // The employee counts as arrived, and is snapped to the target position and rotation,
            // whether or not the move succeeded.
            _workingSpotReached = true;
            // Zeroing the timer is what lets Update apply the spot's activity on the next frame.
            _workTime = 0;

            _animator.ForceTargetPosition();
            _animator.ForceTargetRotation();
        }
    }
}
