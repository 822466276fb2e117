/*
 * Governs placement of a construction entity and the material suppliers under its footprint. On
 * construction it hides every supplier whose cells overlap the entity. Each cancel or commit
 * reruns a refresh, which shows freed suppliers again and collects the overlapping ones anew. Each
 * of those is then hidden, after swapping any remaining quarries onto an exhausted visible twin,
 * or, if it is the only usable supplier of its template, moved to a nearby free spot. Committing
 * also moves free-roaming animals and pets off the footprint onto the path network, and an
 * explicit Dispose shows suppliers still listed as hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier.Commands;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Park
{
    internal class ConstructionPlacableModule : GenericEntityPlacableModule, IDisposable
    {
        /// <summary>
        /// Types checked on their own in the validity tests: a supplier only blocks a cell while it
        /// has a completion time set or employees walking to it.
        /// </summary>
        private static readonly GameEntityType[] _supplierTypes = new GameEntityType[]
        {
            GameEntityTypeStone.MATERIAL_SUPPLIER
        };

        /// <summary>
        /// Entity types that block a cell when a static entity of one of them stands there; Dispose
        /// also uses them, but there the state is ignored.
        /// </summary>
        private static readonly GameEntityType[] _blockingGameEntityTypes = new GameEntityType[] {
            GameEntityTypeStone.CONSTRUCTIONS,
            GameEntityTypeStone.BUILDINGS,
            GameEntityTypeStone.ENCLOSURES,
            GameEntityTypeStone.DECORATIONS,
            GameEntityTypeStone.FIELD,
        };

        public static GameEntityType[] BlockingGameEntityTypes
        {
            get { return _blockingGameEntityTypes; }
        }

        /// <summary>
        /// Suppliers this construction currently keeps hidden: filled by the constructor, rebuilt
        /// by each refresh and read by Dispose to show them again.
        /// </summary>
        private readonly List<MaterialSupplierDataProvider> _suppliersToHide;

        /// <summary>
        /// Set after the first Dispose pass so later calls, the finalizer included, do nothing; the
        /// attribute keeps it out of serialization.
        /// </summary>
        [NonSerialized]
        private bool _disposed;

        /// <summary>
        /// Hides each material supplier in the current instance whose occupied cells intersect the
        /// construction's footprint, so the suppliers vanish as soon as the construction appears.
        /// </summary>
        public ConstructionPlacableModule(GameEntity entity, IInstanceManager instanceManager)
            : base(entity, instanceManager)
        {
            _suppliersToHide = new List<MaterialSupplierDataProvider>();
            var materialSuppliers = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER);
            foreach (var each in materialSuppliers)
            {
                if (each.Spatial.OccupiedCells.Intersects(_entity.Spatial.OccupiedCells))
                {
                    _suppliersToHide.Add(each.GetModule<MaterialSupplierDataProvider>());
                }
            }

            foreach (var supplier in _suppliersToHide)
            {
                supplier.Hide();
            }
        }

        /// <summary>
        /// Matches hidden suppliers to the construction's present position: it first releases the
        /// old ones, then decides for each newly overlapped supplier whether to hide or move it.
        /// Runs after both cancel and commit.
        /// </summary>
        private void RefreshHiddenSuppliers()
        {
            var extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();

            foreach (var supplier in _suppliersToHide)
            {
                // A supplier hidden before is shown again only if none of its cells holds a
                // non-ground entity other than itself and this construction.
                var free = true;
                foreach (var cell in supplier.Owner.Spatial.OccupiedCells)
                {
                    // Falls back to the supplier's entity manager when the construction has none.
                    var entities = (_entity.EntityManager ?? supplier.Owner.EntityManager).GetNonGroundEntitiesAt(cell, true);

                    if (entities.Any(e => e != supplier.Owner && e != _entity))
                    {
                        free = false;
                        break;
                    }
                }
                if (free)
                {
                    supplier.Show();
                }
            }
            // The list is rebuilt from scratch; a supplier that is not added again is no longer
            // tracked by this construction.
            _suppliersToHide.Clear();

            // Without an entity manager nothing new is collected, so the list stays empty and
            // Dispose has nothing to show.
            if (_entity.EntityManager != null)
            {
                var materialSuppliers = _entity.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER);
                foreach (var each in materialSuppliers)
                {
                    if (each.Spatial.OccupiedCells.Intersects(_entity.Spatial.OccupiedCells))
                    {
                        _suppliersToHide.Add(each.GetModule<MaterialSupplierDataProvider>());
                    }
                }
            }

            foreach (var supplier in _suppliersToHide)
            {
                // Counts other suppliers of the same template that are visible, touch at least one
                // unlocked extension cell and are not about to be hidden. Example: with two such
                // suppliers the count is 2 and this one may be hidden; with 0 it is the last
                // usable one and is moved instead.
                var count = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).Count(e =>
                {
                    var module = e.GetModule<MaterialSupplierDataProvider>();

                    return
                        //check if they are of same type
                        module.Template.id == supplier.Template.id
                        //if the supplier is hidden by me (now, construction bench) skip it
                        && !module.IsHidden
                        //check if any of the occupied cells is under the extensions
                        && e.Spatial.OccupiedCells.Any(cell => extensionManager.IsPositionUnlocked(cell.X, cell.Y))
                        //check if this supplier isn't going to be swapped or deleted
                        && !_suppliersToHide.Contains(module);
                });
                if (count > 0)
                {
                    // Before a supplier that still has quarries is hidden, its quarries are
                    // swapped with an exhausted visible twin of the same template from the own
                    // instance, so the quarries stay on a reachable supplier; with no twin it is
                    // hidden unchanged.
                    if (supplier.QuarriesLeft > 0)
                    {
                        var emptySupplier = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).FirstOrDefault(e =>
                        {
                            var module = e.GetModule<MaterialSupplierDataProvider>();

                            return
                                //check if they are of same type
                                module.Template.id == supplier.Template.id
                                //check if the supplier has no quarries left
                                && module.QuarriesLeft <= 0
                                //if the supplier is hidden by me (now, construction bench) skip it
                                && !module.IsHidden
                                //check if any of the occupied cells is under the extensions
                                && e.Spatial.OccupiedCells.Any(cell => extensionManager.IsPositionUnlocked(cell.X, cell.Y))
                                //check if this supplier isn't going to be swapped or deleted
                                && !_suppliersToHide.Contains(module);
                        });

                        if (emptySupplier != null)
                        {
                            var swapCommand = new SwapMaterialSupplierQuarriesCommand(supplier, emptySupplier.GetModule<MaterialSupplierDataProvider>());
                            swapCommand.Execute();
                        }
                    }
                    supplier.Hide();
                }
                else
                {
                    // Searches up to 30 steps along the axes for a spot that fits the supplier's
                    // bounds; if none is found the supplier is not moved.
                    var targetCell = FindFreeCell(supplier.Owner.Spatial.OccupiedCells.Bounds, 30, extensionManager);
                    if (targetCell != null)
                    {
                        supplier.Owner.Spatial.MoveTo(targetCell);
                        // The update is committed after MoveTo, so it reflects the new cell.
                        supplier.CommitUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// A canceled placement still reruns the refresh, so suppliers hidden for the abandoned
        /// position are checked again.
        /// </summary>
        public override void PlacementCanceled()
        {
            base.PlacementCanceled();
            RefreshHiddenSuppliers();
        }

        public override void PlacementCommit()
        {
            base.PlacementCommit();
            // Refresh runs after the base commit so it sees the construction at its final
            // position.
            RefreshHiddenSuppliers();

            List<GameEntity> animals = new List<GameEntity>();

            foreach (var each in _entity.EntityManager.GetEntitiesOfType(GameEntityTypeStone.ANIMALS))
            {
                var occupiedCells = each.Spatial.OccupiedCells;
                // Only animals outside enclosures whose top-left cell lies inside the footprint
                // are collected; enclosed animals are left where they are.
                if (each.GetModule<AnimalDataProvider>().Data.InEnclosure == false && _entity.Spatial.OccupiedCells.Contains(occupiedCells.GetTopLeftCell()))
                {
                    animals.Add(each);
                }
            }
            if (animals.Count > 0)
            {
                var network = _instanceManager.Own.PathNetwork;
                foreach (var each in animals)
                {
                    // Each animal goes to the next free cell of the path network's unassigned
                    // group near its top-left cell; on null it stays put. The renderer refresh
                    // makes the move visible.
                    var targetCell = network.GetNextFreeCell(each.Spatial.OccupiedCells.GetTopLeftCell(), PathNetwork.PathGroups.UnassignedDudes);
                    if (targetCell != null)
                    {
                        each.Spatial.MoveTo(targetCell);
                        (each.Renderer as MeshRenderModule).Refresh();
                    }
                }
            }

            List<GameEntity> pets = new List<GameEntity>();
            // Pets are moved the same way as animals, but without the enclosure check.
            foreach (var each in _entity.EntityManager.GetEntitiesOfType(GameEntityTypeStone.Pets))
            {
                var occupiedCells = each.Spatial.OccupiedCells;
                if (_entity.Spatial.OccupiedCells.Contains(occupiedCells.GetTopLeftCell()))
                {
                    pets.Add(each);
                }
            }
            if (pets.Count > 0)
            {
                var network = _instanceManager.Own.PathNetwork;
                foreach (var each in pets)
                {
                    var targetCell = network.GetNextFreeCell(each.Spatial.OccupiedCells.GetTopLeftCell(), PathNetwork.PathGroups.UnassignedDudes);
                    if (targetCell != null)
                    {
                        each.Spatial.MoveTo(targetCell);
                        (each.Renderer as MeshRenderModule).Refresh();
                    }
                }
            }
        }

        protected override void RenewInvalidCellsAndReasons()
        {
            base.RenewInvalidCellsAndReasons();
        }

        /// <summary>
        /// A footprint cell is invalid if its extension is locked, the path network blocks it
        /// statically, a static blocking-type entity stands there, or a supplier there has a
        /// completion time or walking employees. Idle suppliers do not invalidate cells; the
        /// refresh hides or moves those.
        /// </summary>
        protected override IEnumerable<Cell> FindInvalidCells()
        {
            var cell = _entity.Spatial.Cell;
            int offsetX = cell.X - _entity.Spatial.Cell.X;
            int offsetY = cell.Y - _entity.Spatial.Cell.Y;

            var extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
            var network = _instanceManager.Own.PathNetwork;

            return _entity.Spatial.OccupiedCells.Where(c =>
            {
                return !extensionManager.IsPositionUnlocked(c.X + offsetX, c.Y + offsetY)
                    || network.IsCellStaticallyBlocked(c)
                    || _entity.EntityManager.GetNonGroundEntitiesAtOfTypes(c, BlockingGameEntityTypes).Any(entity => entity.CurrentState == GameEntityState.STATIC)
                    || _entity.EntityManager.GetNonGroundEntitiesAtOfTypes(c, _supplierTypes).Any(e => e.GetModule<MaterialSupplierDataProvider>().CompletionTime != null
                                                                             || e.GetModule<WorkingPlaceAssignmentModule>().HasWalkingEmployees);
            });
        }

        /// <summary>
        /// Tries the bounds shifted by i cells along +x, -x, +y, then -y, for i from 0 to limit-1,
        /// and returns the top-left cell of the first shift that is not blocked. At i = 0 all four
        /// tries test the unshifted bounds. Example: bounds at (10,4), blocked at i = 0 and at +1,
        /// free at -1, give (9,4). Null if every try fails.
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
        /// A rectangle is blocked as soon as one cell fails. A cell passes only if it is not
        /// statically blocked, its extension is unlocked, no static blocking-type entity is there,
        /// and no supplier there has a completion time or walking employees. Zero width or height
        /// is never blocked.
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
                        if (!_entity.EntityManager.GetNonGroundEntitiesAtOfTypes(each, BlockingGameEntityTypes).Where(entity => entity.CurrentState == GameEntityState.STATIC).Any()
                            && !_entity.EntityManager.GetNonGroundEntitiesAtOfTypes(each, _supplierTypes).Any(e => e.GetModule<MaterialSupplierDataProvider>().CompletionTime != null
                                                                         || e.GetModule<WorkingPlaceAssignmentModule>().HasWalkingEmployees))
                        {
                            continue;
                        }
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reached only when Dispose was not called, since the explicit Dispose suppresses
        /// finalization.
        /// </summary>
        ~ConstructionPlacableModule()
        {
            Dispose(explicitCall: false);
        }

        public void Dispose()
        {
            Dispose(explicitCall: true);
            // The explicit pass has already run, so finalization is no longer needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once. On an explicit call, shows each listed supplier whose owner still exists and none of whose cells
        /// holds an entity of a blocking type, in any state.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed) return;

            foreach (var supplier in _suppliersToHide)
            {
                if (explicitCall && supplier.Owner != null && supplier.Owner.Spatial.OccupiedCells.Any(e => supplier.Owner.EntityManager.GetNonGroundEntitiesAtOfTypes(e, BlockingGameEntityTypes).Count() > 0) == false)
                    supplier.Show();
            }
            _disposed = true;
        }

    }
}
