using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
    /// <summary>
    /// Behaviour job that walks the character along the path network to a target cell. The path
    /// is searched from the cell the character stands on when the job starts, so an interrupted
    /// walk goes on from where it stopped. onReached is called when the target is reached;
    /// onAborted when there is no path or the walk is stopped for good.
    /// </summary>
    public class WalkJob : IBehaviourJob
    {
        private readonly PathNetwork _pathNetwork;
        private readonly Cell _target;
        private readonly PathNetwork.PathGroups _pathGroups;
        private readonly EntityReachedTarget _onReached;
        private readonly JobAborted _onAborted;
        private bool _done;
        private bool _reported;
        private bool _reached;
        private int _walk;

        public WalkJob(PathNetwork pathNetwork, Cell target, PathNetwork.PathGroups pathGroups, EntityReachedTarget onReached = null, JobAborted onAborted = null)
        {
            _pathNetwork = pathNetwork;
            _target = target;
            _pathGroups = pathGroups;
            _onReached = onReached;
            _onAborted = onAborted;
        }

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        /// <summary>
        /// Whether the network has a path between the two cells; a cell to itself counts as
        /// reachable. A blocked start counts from the next free cell.
        /// </summary>
        public static bool HasPath(PathNetwork pathNetwork, Cell from, Cell to, PathNetwork.PathGroups pathGroups)
        {
            if (from == null || to == null)
            {
                return false;
            }
            from = FreeStart(pathNetwork, from, pathGroups);
            if (from.X == to.X && from.Y == to.Y)
            {
                return true;
            }
            return pathNetwork.FindPath(from, to, pathGroups).Count > 0;
        }

        public void Start(GameEntity entity, IActorController animator)
        {
            JobStarted = true;
            int walk = ++_walk;

            Cell start = entity.Spatial.Cell == null ? null : FreeStart(_pathNetwork, entity.Spatial.Cell, _pathGroups);
            if (!HasPath(_pathNetwork, start, _target, _pathGroups))
            {
                Finish(false);
                return;
            }

            var path = new Path();
            foreach (var node in _pathNetwork.FindPath(start, _target, _pathGroups))
            {
                // The finder lists the path from the target back to the start; joining at the
                // front puts it in walking order. Cell (3,5) is walked through at (3.5, 0, -5.5).
                path.JoinFront(new Vector3(node.X + 0.5f, 0, -(node.Y + 0.5f)));
            }
            if (path.Nodes.Count == 0)
            {
                path.JoinBack(new Vector3(_target.X + 0.5f, 0, -(_target.Y + 0.5f)));
            }

            animator.MoveOnPath(path, 0, result =>
            {
                // A callback of an earlier, interrupted walk does not end this one.
                if (walk == _walk)
                {
                    Finish(result == MotionActionResult.Success);
                }
            });
        }

        /// <summary>
        /// A character standing on a blocked cell (a building was placed over it since) leaves by the
        /// next free cell, as the hunting job does, so the search has an open cell to start from.
        /// </summary>
        private static Cell FreeStart(PathNetwork pathNetwork, Cell cell, PathNetwork.PathGroups pathGroups)
        {
            return pathNetwork.IsCellBlocked(cell, pathGroups) ? pathNetwork.GetNextFreeCell(cell, pathGroups) : cell;
        }

        public void Stop(GameEntity entity, IActorController animator)
        {
            if (!_done)
            {
                // Interrupted: the walk is taken up again on the next Start. Forced done: it ends.
                _walk++;
                animator.StopMove();
                if (DoneForced)
                {
                    Finish(false);
                }
            }
            else if (_reached)
            {
                entity.Spatial.MoveTo(_target);
            }
        }

        public bool IsDone(GameEntity entity, IActorController animator)
        {
            return _done || DoneForced;
        }

        public void Update(GameEntity entity, IActorController animator, float dtime)
        {
            // Keeps the entity's position in step with the actor; game Y is the negated world Z.
            Vector3 position = animator.GetPosition();
            entity.Spatial.MoveTo(position.x, -position.z);
        }

        public Vector3 GetJobDirection()
        {
            return Vector3.zero;
        }

        private void Finish(bool reached)
        {
            _done = true;
            _reached = reached;
            if (_reported)
            {
                return;
            }
            _reported = true;

            if (reached)
            {
                if (_onReached != null)
                {
                    _onReached();
                }
            }
            else if (_onAborted != null)
            {
                _onAborted();
            }
        }
    }
}
