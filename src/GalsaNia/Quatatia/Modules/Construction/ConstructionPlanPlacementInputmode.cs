/*
 * Lets the player place a construction plan on the grid. A preview entity, built from the plan
 * with a fresh id, is handed to the base move mode. Committing turns the preview's cell and flip
 * into a real construction entity and removes the preview. It may start the construction at once
 * when startInstantly is set and nothing is missing, and then calls OnSubmit. Cancelling calls
 * OnDecline and removes the preview. Setting StartPosition moves the preview to the requested
 * cell, or to a nearby free one when that is blocked, and focuses on it.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.ValueObjects;
using System;
using System.Linq;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Construction
{
    public class ConstructionPlanPlacementInputmode : MoveEntityInputMode, IStartPositionInputMode
    {
        readonly IConstructionPlan _plan;
        readonly IFactoryManager _factoryManager;
        readonly PathNetwork _pathNetwork;
        readonly IExtensionManager _extensionManager;
        bool _startInstantly;

        public Action<GameEntity> OnSubmit = null;
        public Action OnDecline = null;

        /// <summary>
        /// No cell is given for the preview here, and the StartPosition setter is what moves it.
        /// </summary>
        public ConstructionPlanPlacementInputmode(IConstructionPlan plan, IFactoryManager factoryManager, bool drag, bool startInstantly = false) : base(factoryManager.CreateNewEntityFromPlan(plan, new VOParkObject
        {
            id = GalsaNia.Quatatia.Modules.Mongo.MongoId.CreateNew(),
            Scale = 1f,
            Rotation = 0f
        }), drag, false)
        {
            _plan = plan;
            _factoryManager = factoryManager;
            _pathNetwork = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathNetwork;
            _extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
            _startInstantly = startInstantly;
        }


        public IConstructionPlan Plan
        {
            get { return _plan; }
        }

        protected override void CommitInternal()
        {
            // A separate construction entity is created, and the preview only supplies its cell
            // and flip before being removed below.
            GameEntity ge = this._factoryManager.CreateNewConstructionFromPlan(this._plan);
            ge.CurrentState = GameEntityState.CONSTRUCTION;
            ge.Spatial.MoveTo(this._entity.Spatial.Cell);
            // Flip toggles the orientation, so it is applied only when the two differ, which makes
            // the new entity match the preview.
            if(this._entity.Spatial.Flipped != ge.Spatial.Flipped)
            {
                ge.Spatial.Flip();
            }
            // Only the first data provider commits the creation, and the state moves from
            // CONSTRUCTION to ACTIVE afterwards.
            ge.GetModules<IGameEntityDataProvider>().First().CommitEntityCreation();
            ge.CurrentState = GameEntityState.ACTIVE;
            base._placableModule.PlacementCommit();
            base.EntityManager.RemoveEntity(this._entity);
            var constructionProvider = ge.GetModule<ConstructionDataProvider>();

            IConstructionManager constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
            
            // StartConstruction still goes through the premium check, so even with nothing missing
            // an instant start depends on that callback.
            if(_startInstantly && constructionManager.GetMissingProducts(constructionProvider.Data).Count() == 0)
            {
                ServiceLocator.Instance.GetService<IConstructionManager>().StartConstruction(constructionProvider, true);
            }
            if(OnSubmit != null)
            {
                // The callback gets the new construction site.
                OnSubmit(ge);
            }
        }

        protected override void CancelInternal()
        {
            // OnDecline runs while the preview still exists, before it is removed.
            if(OnDecline != null)
            {
                OnDecline();
            }
            base.EntityManager.RemoveEntity(this._entity);
            base._placableModule.PlacementCanceled();
        }


        public Cell StartPosition
        {
            set
            {
                Cell cell = value;
                // The whole footprint is checked, not one cell: the occupied bounds are shifted by
                // the requested cell.
                Rectangle2D bounds = _entity.Spatial.OccupiedCells.Bounds.Translated(cell.X, cell.Y);
                if (_IsBlocked(bounds))
                {
                    Cell newCell = _FindFreeCell(bounds);
                    // If no free spot is found within the search limit, the preview moves to the
                    // blocked cell anyway.
                    if (newCell != null)
                    {
                        cell = newCell;
                    }
                }
                this._entity.Spatial.MoveTo(cell);
                _bus.Publish(new FocusMessage(this._entity.Spatial.CenterCell, this));
            }
        }


    private Cell _FindFreeCell( Rectangle2D bounds, int limit = 20)
        {
            // Searches outward along the axes: step i tries +i and -i on x, then +i and -i on y,
            // and returns the first unblocked shift. With limit 20 the farthest shift is 19.
            // Diagonal shifts are never tried, and null means none was free.
            for (int i = 0; i < limit; i++)
            {
                if (!_IsBlocked(bounds.Translated(i,0)))
                {
                    return Cell.GetCell(bounds.X + i, bounds.Y);
                }
                if (!_IsBlocked(bounds.Translated(-i, 0)))
                {
                    return Cell.GetCell(bounds.X - i, bounds.Y);
                }
                if (!_IsBlocked(bounds.Translated(0,i)))
                {
                    return Cell.GetCell(bounds.X, bounds.Y + i);
                }
                if (!_IsBlocked(bounds.Translated(0, -i)))
                {
                    return Cell.GetCell(bounds.X, bounds.Y - i);
                }
                
            }
            return null;
        }

        private bool _IsBlocked(Rectangle2D bounds)
        {
            for(int i = 0; i < bounds.Width;i++)
            {
                for(int j = 0; j < bounds.Height;j++)
                {
                    Cell cell = Cell.GetCell(bounds.X + i, bounds.Y + j);
                    // A cell is free only when it is not statically blocked, its position is
                    // unlocked, and no active entity of a blocking type stands on it. Any other
                    // cell makes the whole footprint blocked.
                    if(!_pathNetwork.IsCellStaticallyBlocked(cell) && _extensionManager.IsPositionUnlocked(cell.X, cell.Y))
                    {
                        if(!_entity.EntityManager.GetNonGroundEntitiesAtOfTypes(cell, ConstructionPlacableModule.BlockingGameEntityTypes).Where(entity => entity.CurrentState == GameEntityState.ACTIVE).Any())
                        {
                            continue;
                        }
                    }
                    return true;
                }
            }
            // Bounds with zero width or height have no cells to check and count as free.
            return false;
        }
        
    }
}
