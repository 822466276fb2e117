/*
 * Blocks pathing cells while its entity is in any state other than PlaceRegular or PlaceMenu, and
 * frees them on those two states and on Dispose. Blocking uses either the whole occupied area or
 * an optional cell pattern shifted to the entity's position.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;

namespace GalsaNia.Quatatia.Modules.Paths
{

    public class PathBlockerModule : IGameEntityModule, IGameEntityStateListener, IDisposable
    {
        protected PathNetwork _pathNetwork;
        /// <summary>
        /// Optional cell pattern relative to the entity's origin; null means the whole occupied
        /// area blocks.
        /// </summary>
        protected CellSet BlockingCells;

        public PathBlockerModule(PathNetwork pathNetwork)
        {
            _pathNetwork = pathNetwork;
        }

        public GameEntity Owner { get; set; }

        public void SetBlockingCells(CellSet cells)
        {
            BlockingCells = cells;
        }

        public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
        {
            // Only these two states unblock, and every other new state blocks.
            if (newState == GameEntityState.PlaceRegular || newState == GameEntityState.PlaceMenu)
            {
                UnblockPath();
            }
            else
            {
                BlockPath();
            }
        }


        protected virtual void BlockPath()
        {
            if (BlockingCells == null)
            {
                _pathNetwork.SetInaccessibleCells(Owner.Spatial.OccupiedCells, PathNetwork.PathGroups.All);
            }
            else
            {
                // Cloned so that the translation does not move the stored pattern. Example: a
                // pattern cell at (1, 0) on an entity whose bounds start at (10, 5) blocks (11,
                // 5).
                var translated = BlockingCells.Clone();
                translated.Translate(Owner.Spatial.OccupiedCells.Bounds.X, Owner.Spatial.OccupiedCells.Bounds.Y, 0);
                _pathNetwork.SetInaccessibleCells(translated, PathNetwork.PathGroups.All);
            }
        }

        protected virtual void UnblockPath()
        {
            // Both branches free the full occupied area, whether or not a pattern is set.
            if (BlockingCells == null)
            {
                _pathNetwork.SetAccessibleCells(Owner.Spatial.OccupiedCells, PathNetwork.PathGroups.All);
            }
            else
            {
                _pathNetwork.SetAccessibleCells(Owner.Spatial.OccupiedCells, PathNetwork.PathGroups.All);
            }
        }

        public void Dispose()
        {
            UnblockPath();
        }
    }
}
