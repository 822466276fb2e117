/*
 * Start claims the spot and builds a path from the entity's cell to the spot, then starts the
 * move. The move's callback either begins the activity or ends the job. Update keeps the entity's
 * grid position in step with the animator and counts time only after arrival. Stop frees the spot
 * if this entity still holds it. _walk numbers each move, so a callback from an older move is
 * ignored.
 */
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
    /// <summary>
    /// Behaviour job of an idle employee at a gathering place: it takes a free animation spot,
    /// walks there and plays the spot's activity for 10 to 19 seconds, then frees the spot.
    /// </summary>
    public class GatheringJob : IBehaviourJob
    {
        private readonly PathNetwork _pathNetwork;
        private readonly AnimationSpotComponent _spot;
        private readonly float _duration;
        private bool _spotReached;
        private bool _done;
        private float _time;
        /// <summary>
        /// Bumped by each Start and Stop; a MoveOnPath callback whose number no longer matches
        /// belongs to a stale walk.
        /// </summary>
        private int _walk;

        public GatheringJob(PathNetwork pathNetwork, AnimationSpotComponent spot)
        {
            _pathNetwork = pathNetwork;
            _spot = spot;
            // The int overload excludes the upper bound, so the stay is a whole number of seconds
            // from 10 to 19.
            _duration = Random.Range(10, 20);
        }

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        public void Start(GameEntity entity, IActorController animator)
        {
            JobStarted = true;
            int walk = ++_walk;

            // Claimed before walking, so other employees see the spot as occupied at once.
            _spot.Stonie = entity;
            _spot.Occupied = true;

            Cell start = entity.Spatial.Cell;
            // Inverse of the node centre mapping below: spot x 3.7 → round(3.2) = 3; spot z -2.3 →
            // round(2.3 - 0.5) = round(1.8) = 2.
            Cell target = Cell.GetCell(Mathf.RoundToInt(_spot.Position.x - 0.5f), Mathf.RoundToInt(-_spot.Position.z - 0.5f));
            if (_pathNetwork.IsCellBlocked(target, PathNetwork.PathGroups.AllDudes))
            {
                // A blocked spot cell is swapped for the next free cell, so FindPath gets a
                // reachable target.
                target = _pathNetwork.GetNextFreeCell(target, PathNetwork.PathGroups.AllDudes);
            }

            var path = new Path();
            foreach (var node in _pathNetwork.FindPath(start, target, PathNetwork.PathGroups.AllDudes))
            {
                // Nodes become cell centres with y negated into z; each is joined at the front, so
                // the path runs in the reverse of FindPath's order.
                path.JoinFront(new Vector3(node.X + 0.5f, 0, -(node.Y + 0.5f)));
            }
            // Appended last, so the actor ends on the spot's exact position rather than its cell
            // centre.
            path.JoinBack(_spot.Position);

            animator.MoveOnPath(path, 0, result =>
            {
                if (walk != _walk)
                {
                    return;
                }
                // On success, the timer restarts at arrival, the actor is snapped to the target
                // and turned, and the activity starts; any other result ends the job.
                if (result == MotionActionResult.Success)
                {
                    _spotReached = true;
                    _time = 0f;
                    animator.ForceTargetPosition();
                    animator.SetLookAtPosition(_spot.LookAtPosition, 0f);
                    // Spots without an activity play "default".
                    animator.SetActivity(string.IsNullOrEmpty(_spot.Activity) ? "default" : _spot.Activity);
                }
                else
                {
                    _done = true;
                }
            });
        }

        public void Stop(GameEntity entity, IActorController animator)
        {
            // Invalidates any pending move callback, so an interrupted walk cannot set
            // _spotReached afterwards.
            _walk++;
            _spotReached = false;
            animator.StopMove();
            animator.SetActivity("default");
            // Frees the spot only if this entity still holds it, so another employee's claim is
            // kept.
            if (_spot.Stonie == entity)
            {
                _spot.Occupied = false;
                _spot.Stonie = null;
            }
        }

        public bool IsDone(GameEntity entity, IActorController animator)
        {
            return _done || DoneForced;
        }

        public void Update(GameEntity entity, IActorController animator, float dtime)
        {
            Vector3 position = animator.GetPosition();
            // The animator's z is negated into the entity's grid y, matching the mapping used in
            // Start.
            entity.Spatial.MoveTo(position.x, -position.z);

            if (_spotReached)
            {
                _time += dtime;
                // Walking time is not counted; the 10 to 19 seconds start at arrival.
                if (_time >= _duration)
                {
                    _done = true;
                }
            }
        }

        public Vector3 GetJobDirection()
        {
            // Zero until arrival; afterwards it points from the spot to its look-at point.
            return _spotReached ? _spot.LookAtPosition - _spot.Position : Vector3.zero;
        }
    }
}
