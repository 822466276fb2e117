/*
 * Lets the player place a newly created construction. The entity is created for free at the origin
 * cell and handed to the move-entity base mode. StartPosition moves it to a requested cell, or to
 * a nearby free one if that cell is blocked. Commit finalizes the entity, publishes a built
 * message and then calls OnSubmit; cancel calls OnDecline and removes the entity. A footprint is
 * blocked if any covered cell is statically blocked on the path network, is not unlocked by the
 * extension manager, or holds an active entity of a blocking type.
 */
namespace Alvario.Stonies.UI
{
	using GalsaNia.Core.Game;
	using GalsaNia.Core.Game.Entities;
	using GalsaNia.Core.Game.Input;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Input;
	using GalsaNia.Quatatia.Modules.Construction;
	using GalsaNia.Quatatia.Modules.Extension;
	using GalsaNia.Quatatia.Modules.Paths;
	using GalsaNia.Quatatia.Park;
	using GalsaNia.Quatatia.Park.Messages;
	using System;
	using System.Linq;
	using UnityEngine;

    public class ConstructionPlacementInputMode : MoveEntityInputMode, IStartPositionInputMode
    {
		private readonly IExtensionManager _extensionManager;
		private readonly IConstructionManager _factoryManager;
		private readonly PathNetwork _pathNetwork;

        private bool _startInstantly;
		public Action<GameEntity> OnSubmit;
		public Action OnDecline;
		
        public ConstructionPlacementInputMode(
			IConstructionManager factoryManager, 
			string templateId, bool drag = false, 
			bool startInstantly = false)
			: base(factoryManager.CreateConstructionForFree(templateId, Cell.GetCell(0, 0, 0)), drag, startInstantly)
        {
			_factoryManager = factoryManager;
			_pathNetwork = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathNetwork;
			_extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
			_startInstantly = startInstantly;
        }

		public Cell StartPosition
		{
			set
			{
				var target = value;
				// Shifts the footprint by the target's X and Y so the check covers the cells the
				// entity would occupy there.
				var bounds = _entity.Spatial.OccupiedCells.Bounds.Translated(target.X, target.Y, 0);
				if (_IsBlocked(bounds))
				{
					// Find a free cell within a given distance.
					var freeCell = this._FindFreeCell(bounds);
					// If no free spot is found within the search limit, the entity still moves to
					// the blocked target.
					if (freeCell != null)
					{
						target = freeCell;
					}
				}

				_entity.Spatial.MoveTo(target);

				// Focuses on the entity's center after the move, whether or not the target was
				// changed.
				this._bus.Publish(new FocusMessage(this._entity.Spatial.CenterCell, this, true));
			}
		}

        protected override void CommitInternal()
        {
			// A new object: its placement goes into the data that OnSubmit's create command sends.
			var provider = _entity.GetModule<ParkObjectDataProvider>();
			provider.UpdatePosition();
			_entity.CurrentState = GameEntityState.Usable;
			_placableModule.PlacementCommit();

            _bus.Publish(new GameEntityBuiltMessage(this,  _entity));

			// Runs after the built message is published, so bus listeners see the entity before
			// this callback does.
			if (OnSubmit != null)
				OnSubmit(_entity);
        }

		protected override void CancelInternal()
		{
			// OnDecline runs while the entity still exists; removal and the module's cancel hook
			// follow it.
			if (OnDecline != null)
	            OnDecline();

			EntityManager.RemoveEntity(_entity);

			_placableModule.PlacementCanceled();
		}

		private Cell _FindFreeCell(Rectangle2D bounds, int limit = 20)
		{
			// Each distance tries right, left, up and down in that order before the next distance.
			// For example, a spot 1 cell down is found before one 2 cells right. Distance 0
			// rechecks the unshifted bounds, and the default limit of 20 tries offsets 0 to 19.
			for (int i = 0; i < limit; i++)
			{
				// Check the right side.
				if (!this._IsBlocked(bounds.Translated(i, 0, 0)))
				{
					return Cell.GetCell(bounds.X + i, bounds.Y, 0);
				}

				// Check the left side.
				if (!this._IsBlocked(bounds.Translated(-i, 0, 0)))
				{
					return Cell.GetCell(bounds.X - i, bounds.Y, 0);
				}

				// Check the top side.
				if (!this._IsBlocked(bounds.Translated(0, i, 0)))
				{
					return Cell.GetCell(bounds.X, bounds.Y + i, 0);
				}

				// Check the bottom side.
				if (!this._IsBlocked(bounds.Translated(0, -i, 0)))
				{
					return Cell.GetCell(bounds.X, bounds.Y - i, 0);
				}
			}

			return null;
		}

		private bool _IsBlocked(Rectangle2D bounds)
		{
			// Stops at the first offending cell; bounds with zero width or height never count as
			// blocked.
			for (int i = 0; i < bounds.Width; i++)
			{
				for (int j = 0; j < bounds.Height; j++)
				{
					var cell = Cell.GetCell(bounds.X + i, bounds.Y + j, 0);

					// This is expensive, but let's see how it fares first.
					if (_pathNetwork.IsCellStaticallyBlocked(cell) ||
						!_extensionManager.IsPositionUnlocked(cell.X, cell.Y) ||
						this._entity.EntityManager
							.GetNonGroundEntitiesAtOfTypes(cell, ConstructionPlacableModule.BlockingGameEntityTypes)
							.Any(entity => entity.CurrentState == GameEntityState.Active))
					{
						return true;
					}
				}
			}

			return false;
		}
    }
}
