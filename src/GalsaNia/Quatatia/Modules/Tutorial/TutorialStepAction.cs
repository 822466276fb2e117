/*
 * Applies and undoes one configured tutorial effect, chosen by Name, by publishing messages on the
 * bus. execute reads the values it needs from Params and publishes allowed-input, focus,
 * highlight-arrow or interactable-entity messages. revert publishes reset messages for three of
 * the types. onProgress rebuilds highlights by publishing an empty highlight message and executing
 * again. TutorialStep calls execute on Activate, onProgress when its condition progresses, and
 * revert when it is fulfilled.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using GalsaNia.Core.Game;
	using GalsaNia.Core.Game.Entities;
	using GalsaNia.Core.Messages;
	using GalsaNia.Core.Resources;
	using GalsaNia.Core.Service;

	using GalsaNia.Quatatia.Input;
	using GalsaNia.Quatatia.Input.Messages;
	using GalsaNia.Quatatia.Park;
	using GalsaNia.Quatatia.Park.MaterialSupplier;
	using GalsaNia.Quatatia.Modules.Employees.Living;
	using GalsaNia.Quatatia.Modules.Extension;

	public class TutorialStepAction
	{
		private IMessageBus _bus;

		public TutorialStepAction(IMessageBus bus)
		{
			_bus = bus;
		}

		/// <summary>
		/// Picks the branch that execute, revert and onProgress take. A type that a switch doesn't
		/// list does nothing there.
		/// </summary>
		public GalsaNia.Quatatia.Modules.Tutorial.TutorialStepActionType Name { get; set; }

		/// <summary>
		/// Each entry names its parameter in its "name" attribute and holds the data in "value". If
		/// a name repeats, the later entry wins, since the loops just overwrite.
		/// </summary>
		public IEnumerable<IGraphSerializer> Params { get; set; }

		/// <summary>
		/// Only input restriction, highlights and interactable entities have an undo. FocusEntity,
		/// FocusCell and UnSetInteractableEntities publish nothing here.
		/// </summary>
		public void revert()
		{
			switch (Name)
			{
				case TutorialStepActionType.SetAllowedInputType:
					_bus.Publish(new SetAllowedInputMessage(this, AllowedInput.All));
					break;
				case TutorialStepActionType.HighlightEntity:
					_bus.Publish(new ShowEntityHighlightArrowsMessage(this));
					break;
				case TutorialStepActionType.SetInteractableEntities:
					_bus.Publish(new ClearInteractableEntitiesMessage(this));
					break;
			}
		}

		/// <summary>
		/// The highlight is rebuilt against the current world state, so an entity that no longer
		/// passes the filters is dropped. For example, a supplier with zero quarries left is no
		/// longer highlighted.
		/// </summary>
		public void onProgress()
		{
			if (Name == TutorialStepActionType.HighlightEntity)
			{
				_bus.Publish(new ShowEntityHighlightArrowsMessage(this));
				execute();
			}
		}

		public void execute()
		{
			// The view's centre cell is read once for every type. Only the entity-focus and
			// highlight branches use it, to pick the entity nearest the centre.
			Cell center = ParkInputComponent.Instance.GetCurrentWorldViewCell();

			switch (Name)
			{
				case TutorialStepActionType.SetAllowedInputType:
					_SetAllowedInputType();
					break;

				case TutorialStepActionType.FocusEntity:
					_FocusEntity(center);
					break;

				case TutorialStepActionType.HighlightEntity:
					_HighlightEntity(center);
					break;

				case TutorialStepActionType.SetInteractableEntities:
					_SetInteractableEntities();
					break;

				case TutorialStepActionType.UnSetInteractableEntities:
					_UnSetInteractableEntities();
					break;

				case TutorialStepActionType.FocusCell:
					_FocusCell();
					break;
			}
		}

		private void _SetAllowedInputType()
		{
			string id = null;

			foreach (IGraphSerializer p in Params)
			{
				switch (p.GetAttribute("name", string.Empty))
				{
					case "id":
						id = p.GetAttribute("value", string.Empty);
						break;
				}
			}

			// Enum.Parse throws if there is no "id" parameter (null) or if the value doesn't match
			// an AllowedInput member name.
			AllowedInput allowedInput = (AllowedInput)Enum.Parse(typeof(AllowedInput), id);
			_bus.Publish(new SetAllowedInputMessage(this, allowedInput));
		}

		private void _FocusEntity(Cell center)
		{
			string id = null;
			GameEntityTypeStone type = null;
			foreach (IGraphSerializer p in Params)
			{
				switch (p.GetAttribute("name", string.Empty))
				{
					case "id":
						id = p.GetAttribute("value", string.Empty);
						break;
					case "type":
						type = (GameEntityTypeStone)(GameEntityType)p.GetAttribute("value", string.Empty);
						break;
				}
			}

			var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
			GameEntity target = null;

			// For employees the id is ignored and the first employee entity is taken. First throws
			// if there is none.
			if (type == GameEntityTypeStone.EMPLOYEES)
			{
				target = instanceManager.Own.EntityManager.GetEntitiesOfType(type).First();
			}
			else
			{
				var temp = instanceManager.Own.EntityManager.GetEntitiesOfType(type)
					.Where(e => e.GetModule<ParkObjectDataProvider>().Template.id.Value == id
						&& !e.GetModule<ParkObjectDataProvider>().IsHidden);
				// The array is built so that Any and OrderBy don't run the filter twice.
				GameEntity[] entities = temp as GameEntity[] ?? temp.ToArray();
				if (entities.Any())
				{
					target = entities.OrderBy(e => e.Spatial.Cell.Distance(center)).First();
				}
			}

			if (target != null)
			{
				Cell pos;

				// Employees are focused on their own X/Y position, truncated to int. Other
				// entities are focused on the middle of their occupied bounds, using integer
				// division. Example: X 10 and Width 3 give 11; Y 4 and Height 4 give 6.
				if (type == GameEntityTypeStone.EMPLOYEES)
				{
					pos = Cell.GetCell((int)target.Spatial.X, (int)target.Spatial.Y, 0);
				}
				else
				{
					Rectangle2D rec = target.Spatial.OccupiedCells.Bounds;
					int x = rec.X + rec.Width / 2;
					int y = rec.Y + rec.Height / 2;
					pos = Cell.GetCell(x, y, 0);
				}

				// If no entity matches, nothing is published and the view stays where it is.
				_bus.Publish(new FocusMessage(pos, this, true));
			}			
		}

		private void _HighlightEntity(Cell center)
		{
			var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
			string id = null;
			GameEntityTypeStone type = null;
			// Defaults to 0 when absent. It becomes the Y component of the Vector3 passed with the
			// highlight message.
			int offset = 0;
			foreach (IGraphSerializer p in Params)
			{
				switch (p.GetAttribute("name", string.Empty))
				{
					case "type":
						type = (GameEntityTypeStone)(GameEntityType)p.GetAttribute("value", string.Empty);
						break;
					case "id":
						id = p.GetAttribute("value", string.Empty);
						break;
					case "offset":
						offset = int.Parse(p.GetAttribute("value", string.Empty));
						break;
				}
			}

			IEnumerable<GameEntity> targets;

			if (type == GameEntityTypeStone.EMPLOYEES)
			{
				// Highlights every employee whose living-place module reports no need.
				targets = instanceManager.Own.EntityManager.GetEntitiesOfType(type)
					.Where(e => !e.GetModule<EmployeeLivingPlaceModule>().HasNeed());
			}
			else if (type == GameEntityTypeStone.MATERIAL_SUPPLIER)
			{
				var extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();

				// A supplier qualifies only if it matches the id, has quarries left, has at least
				// one cell in an unlocked area, is not hidden and has no completion time. Only the
				// one nearest the view centre is highlighted, and the list stays empty if none
				// qualify.
				var entities = instanceManager.Own.EntityManager.GetEntitiesOfType(type)
					.Where(e => e.GetModule<ParkObjectDataProvider>().Template.id.Value == id
						&& e.GetModule<MaterialSupplierDataProvider>().QuarriesLeft > 0
						&& e.Spatial.OccupiedCells.Any(cell => extensionManager.IsPositionUnlocked(cell.X, cell.Y))
						&& !e.GetModule<MaterialSupplierDataProvider>().IsHidden
						&& e.GetModule<MaterialSupplierDataProvider>().CompletionTime == null);
				List<GameEntity> _targets = new List<GameEntity>();
				if (entities != null && entities.Count() > 0)
				{
					GameEntity nearestEntity = entities.OrderBy(e => e.Spatial.Cell.Distance(center)).First();
					_targets.Add(nearestEntity);
				}
				targets = _targets;
			}
			else
			{
				var extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
				// Other types highlight every entity with the template id that touches at least
				// one unlocked cell, not just the nearest.
				targets = instanceManager.Own.EntityManager.GetEntitiesOfType(type)
					.Where(e => e.GetModule<ParkObjectDataProvider>().Template.id.Value == id
						&& e.Spatial.OccupiedCells.Any(cell => extensionManager.IsPositionUnlocked(cell.X, cell.Y)));
			}

			// The last argument is true only for employee and animal types.
			_bus.Publish(new ShowEntityHighlightArrowsMessage(this, targets, null, null, new UnityEngine.Vector3(0, offset),
				(string)type == GameEntityTypeStone.EMPLOYEES || (string)type == GameEntityTypeStone.ANIMALS));
		}

		private void _SetInteractableEntities()
		{
			string id = null;

			foreach (IGraphSerializer p in Params)
			{
				switch (p.GetAttribute("name", string.Empty))
				{
					case "id":
						id = p.GetAttribute("value", string.Empty);
						break;
				}
			}

			// If the parameters have no "id", null is published.
			_bus.Publish(new SetInteractableEntitiesMessage(this, id));
		}

		private void _UnSetInteractableEntities()
		{
			string id = null;

			foreach (IGraphSerializer p in Params)
			{
				switch (p.GetAttribute("name", string.Empty))
				{
					case "id":
						id = p.GetAttribute("value", string.Empty);
						break;
				}
			}

			_bus.Publish(new UnSetInteractableEntitiesMessage(this, id));
		}

		private void _FocusCell()
		{
			int x = 0;
			int y = 0;

			foreach (IGraphSerializer p in Params)
			{
				switch (p.GetAttribute("name", string.Empty))
				{
					case "cell_x":
						x = int.Parse(p.GetAttribute("value", string.Empty));
						break;
					case "cell_y":
						y = int.Parse(p.GetAttribute("value", string.Empty));
						break;
				}
			}

			// Missing coordinates stay 0, so an action without "cell_x" or "cell_y" focuses on
			// column or row 0.
			Cell cell = Cell.GetCell(x, y);
			_bus.Publish(new FocusMessage(cell, this, true));
		}
	}
}
