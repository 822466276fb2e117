/*
 * Controls placement of a material supplier entity. The validity check rejects cells that hold
 * other blocking-type entities, cells in locked extensions and statically blocked path cells. It
 * also rejects any overlap with another supplier that still has quarries left. After a commit,
 * overlapping suppliers that are hidden or exhausted are pushed to the nearest free spot along the
 * axes, by a search that treats any supplier as an obstacle.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using System;

namespace GalsaNia.Quatatia.Park
{
    internal class MaterialSupplierPlacableModule : GenericEntityPlacableModule
    {
        /// <summary>
        /// Entity types whose presence invalidates a cell: GetInvalidCells counts them in any
        /// state, IsBlocked only when they are static.
        /// </summary>
        private static readonly GameEntityType[] _blockingGameEntityTypes = new GameEntityType[] {
            GameEntityTypeStone.CONSTRUCTIONS,
            GameEntityTypeStone.BUILDINGS,
            GameEntityTypeStone.ENCLOSURES,
            GameEntityTypeStone.DECORATIONS,
            GameEntityTypeStone.FIELD,
        };

        public MaterialSupplierPlacableModule(GameEntity entity, IInstanceManager instanceManager)
            : base(entity, instanceManager)
        {
        }

        protected override IEnumerable<Cell> FindInvalidCells()
        {
            return GetInvalidCells();
        }

        /// <summary>
        /// Checks the footprint as if the entity stood at pos, by shifting the tests by the offset
        /// from its current cell. Example: entity at (10,5) and pos (12,7) give offset (2,2), so
        /// occupied cell (10,5) is tested at (12,7). With no pos the offset is zero.
        /// </summary>
        private IEnumerable<Cell> GetInvalidCells(Cell pos = null)
        {
            if (pos == null)
                pos = _entity.Spatial.Cell;
            int offsetX = pos.X - _entity.Spatial.Cell.X;
            int offsetY = pos.Y - _entity.Spatial.Cell.Y;

            var extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
            var network = _instanceManager.Own.PathNetwork;

            // The entity itself is left out, so its own presence does not invalidate its spot.
            var cellsToInvalidate = _entity.Spatial.OccupiedCells.Where(each => _entity.EntityManager.GetNonGroundEntitiesAtOfTypes(each.Translated(offsetX, offsetY, 0), _blockingGameEntityTypes).Except(Enumerable.Repeat(_entity, 1)).Any()
                                                                                || !extensionManager.IsPositionUnlocked(each.X + offsetX, each.Y + offsetY)
                                                                                || network.IsCellStaticallyBlocked(each)
                                                                               ).ToList();

            // Other suppliers that still have quarries may not be covered, so their cells inside
            // the footprint are added to the invalid list. Exhausted suppliers are allowed and are
            // moved on commit.
            var materialSuppliers = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).Where(e => e != _entity
                                                                                                                                             && e.GetModule<MaterialSupplierDataProvider>().QuarriesLeft > 0
                                                                                                                                             && e.Spatial.OccupiedCells.Intersects(_entity.Spatial.OccupiedCells)).ToList();
            foreach (var each in materialSuppliers)
            {
                cellsToInvalidate.AddRange(each.Spatial.OccupiedCells.Where(c => _entity.Spatial.OccupiedCells.Contains(c)));
            }
            return cellsToInvalidate;
        }

        public override void PlacementCommit()
        {
            base.PlacementCommit();
            MoveBlockingSuppliers();
        }

        /// <summary>
        /// Collects suppliers in the same manager that are hidden or have zero quarries and that
        /// overlap the footprint. Each is then moved to a free spot found within 30 steps; one with
        /// no spot stays put.
        /// </summary>
        public void MoveBlockingSuppliers()
        {
            List<MaterialSupplierDataProvider> suppliersToMove = new List<MaterialSupplierDataProvider>();
            if (_entity.EntityManager != null)
            {
                var suppliers = _entity.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).Where(e => e.GetModule<MaterialSupplierDataProvider>().IsHidden || e.GetModule<MaterialSupplierDataProvider>().QuarriesLeft == 0);
                foreach (var each in suppliers)
                {
                    if (each.Spatial.OccupiedCells.Intersects(_entity.Spatial.OccupiedCells) && each != _entity)
                    {
                        suppliersToMove.Add(each.GetModule<MaterialSupplierDataProvider>());
                    }
                }
            }

            foreach (var supplier in suppliersToMove)
            {
                var targetCell = FindFreeCell(supplier.Owner.Spatial.OccupiedCells.Bounds, 30, ServiceLocator.Instance.GetService<IExtensionManager>());
                if (targetCell != null)
                {
                    supplier.Owner.Spatial.MoveTo(targetCell);
                    supplier.CommitUpdate();
                }
            }
        }

        /// <summary>
        /// Shifts the bounds by i along +x, -x, +y, then -y, for i from 0 to limit-1, and returns
        /// the top-left cell of the first free shift, or null.
        /// </summary>
        private Cell FindFreeCell(Rectangle2D bounds, int limit, IExtensionManager extensionManager)
        {
            for (int i = 0; i < limit; i++)
            {
                if (!IsBlocked(bounds.Translated(i, 0, 0), extensionManager))
                {
                    return Cell.GetCell(bounds.X + i, bounds.Y, 0);
                }
                if (!IsBlocked(bounds.Translated(-i, 0, 0), extensionManager))
                {
                    return Cell.GetCell(bounds.X - i, bounds.Y, 0);
                }
                if (!IsBlocked(bounds.Translated(0, i, 0), extensionManager))
                {
                    return Cell.GetCell(bounds.X, bounds.Y + i, 0);
                }
                if (!IsBlocked(bounds.Translated(0, -i, 0), extensionManager))
                {
                    return Cell.GetCell(bounds.X, bounds.Y - i, 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the construction module's check, any material supplier at a cell blocks it,
        /// whatever its state.
        /// </summary>
        private bool IsBlocked(Rectangle2D bounds, IExtensionManager extensionManager)
        {
            var network = _instanceManager.Own.PathNetwork;

            for (int x = 0; x < bounds.Width; x++)
            {
                for (int y = 0; y < bounds.Height; y++)
                {
                    var each = Cell.GetCell(bounds.X + x, bounds.Y + y, 0);
                    if (!network.IsCellStaticallyBlocked(each) && extensionManager.IsPositionUnlocked(each.X, each.Y))
                    {
                        if (!_entity.EntityManager.GetNonGroundEntitiesAtOfTypes(each, _blockingGameEntityTypes).Where(entity => entity.CurrentState == GameEntityState.STATIC).Any()
                            && !_entity.EntityManager.GetNonGroundEntitiesAtOfTypes(each, new[] { GameEntityTypeStone.MATERIAL_SUPPLIER }).Any())
                        {
                            continue;
                        }
                    }
                    return true;
                }
            }

            return false;
        }
    }
}
