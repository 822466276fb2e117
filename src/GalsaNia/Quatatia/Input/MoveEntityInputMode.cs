/*
 * Moves a placed entity to another cell while the player drags it, taps cells or clicks move
 * arrows, then either commits the move or restores the original position. Start records the start
 * cell and flip state, and PostStart runs at the end of that frame to show valid and invalid cells
 * and the free move directions. Each cell change moves the entity, with coordinates clamped to
 * zero or more, and refreshes those displays. MoveMaterialSupplierInputMode routes commit through
 * a confirmation popup that runs a payment request, and it treats the start cell as invalid.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using IInputManager = GalsaNia.Core.Game.Input.IInputManager;
using Alvario.Stonies.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Building;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Decoration;

namespace GalsaNia.Quatatia.Input
{
	public class MoveEntityInputMode : GalsaNia.Core.Game.Input.InputMode, ICommittableInputMode, IPlacementInputMode
	{
		protected bool _started;
		private PlacementButtonProvider _buttons;
		protected readonly GameEntity _entity;
		protected readonly IPlacableModule _placableModule;
		private Cell _startCell;
		private bool _startFlipped;
		/// <summary>
		/// True while the mode was started by a drag and the pointer has not yet been released;
		/// while it is true, every cell counts as hot zone.
		/// </summary>
		private bool _drag;
		private bool _cellSet;
		protected IEnumerable<NotPlacableReason> _invalidReasons;
		/// <summary>
		/// Pointer cell from the last press inside the hot zone or the last relative move; while it
		/// is set, cell changes move the entity by the pointer's offset instead of to the pointer
		/// cell.
		/// </summary>
		private Cell _referenceCell;
		private bool _discardFirstInvalidMsg;
		private bool _spawnedHighlightArrows;
		protected IMessageBus _bus;
		private MessageSubscriptionToken _token;
		private Vector2 _arrowDirection;

		public MoveEntityInputMode(GameEntity entity, bool drag, bool discardFirstInvalidMsg = false)
		{
			_placableModule = entity.GetModule<IPlacableModule>();
			_entity = entity;
			_drag = drag;
			_discardFirstInvalidMsg = discardFirstInvalidMsg;
			_spawnedHighlightArrows = false;

			// The entity stays Selected for the whole life of the mode; both commit and cancel set
			// it back to Usable.
			_entity.CurrentState = GameEntityState.Selected;
			_bus = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>();
			// Released in CleanUp, after commit or cancel.
			_token = _bus.Subscribe<MoveArrowClickedMessage>(OnMoveArrowClicked);
		}

		public override void Start()
		{
			_started = true;
			_startCell = _entity.Spatial.Cell;
			_startFlipped = _entity.Spatial.Flipped;
			ServiceLocator.Instance.GetService<GalsaNia.Core.Util.ICoroutineStarter>().StartCoroutine(DelayedPostStart());
			_bus.Publish(new Alvario.Stonies.Messages.MoveEntityStartedMessage(this, _entity));
		}

		IEnumerator DelayedPostStart()
		{
			yield return new WaitForEndOfFrame();
			PostStart();
			yield return null;
		}

		protected virtual void PostStart()
		{
			var inputManager = ServiceLocator.Instance.GetService<IInputManager>();
			inputManager.HandledTouchX = _entity.Spatial.Cell.X;
			inputManager.HandledTouchY = _entity.Spatial.Cell.Y;
			
			RenewInvalidCells();
			RenewArrows();
			// Reasons are shown at once only for a tap-started move; drags, and callers that pass
			// discardFirstInvalidMsg, skip this first report.
			if (!_drag && !_discardFirstInvalidMsg)
			{
				ShowMessages(_entity.Spatial.Cell);
			}
		}

		void OnMoveArrowClicked(MoveArrowClickedMessage message)
		{
			_arrowDirection = message.Direction;
		}


		public void RenewArrows()
		{
			_bus.Publish(new ShowMoveArrowsMessage(this, _entity.Spatial.OccupiedCells, _GetNotBlockedDirecstions()));
		}

		private ShowMoveArrowsMessage.Direction _GetNotBlockedDirecstions()
		{
			var blockedArrows = ShowMoveArrowsMessage.Direction.None;
			var bounds = _entity.Spatial.OccupiedCells.Bounds;
			// Each check looks at the strip just outside one edge of the bounds (Y - 1 for North,
			// Y2 for South, X - 1 for West, X2 for East) and sets that direction's flag when the
			// strip holds no blocking entity. For example, bounds at X 4 with Width 3 test cells
			// 4, 5 and 6 in row Y - 1.
			if(! _VerticalBlocked(Cell.GetCell(bounds.X, bounds.Y - 1), bounds.Width))
			{
				blockedArrows = blockedArrows | ShowMoveArrowsMessage.Direction.North;
			}
			if (!_VerticalBlocked(Cell.GetCell(bounds.X, bounds.Y2), bounds.Width))
			{
				blockedArrows = blockedArrows | ShowMoveArrowsMessage.Direction.South;
			}
			if (!_HorizontalBlocked(Cell.GetCell(bounds.X - 1, bounds.Y), bounds.Height))
			{
				blockedArrows = blockedArrows | ShowMoveArrowsMessage.Direction.West;
			}
			if (!_HorizontalBlocked(Cell.GetCell(bounds.X2, bounds.Y), bounds.Height))
			{
				blockedArrows = blockedArrows | ShowMoveArrowsMessage.Direction.East;
			}
			return blockedArrows;
		}

		private bool _VerticalBlocked(Cell cell, int width)
		{
			for (int x = 0; x < width; ++x)
			{
				// A cell blocks only if it holds a non-ground entity of a blocking type in the
				// Usable state, so the moved entity, which is Selected, never blocks itself.
				if (_entity.EntityManager.GetNonGroundEntitiesAtOfTypes(Cell.GetCell(cell.X + x, cell.Y, 0), ConstructionPlacableModule.BlockingGameEntityTypes).Where(entity => entity.CurrentState == GameEntityState.Usable).Any())
				{
					return true;
				}
			}
			return false;
		}

		private bool _HorizontalBlocked(Cell cell, int height)
		{
			for (int y = 0; y < height; ++y)
			{
				if (_entity.EntityManager.GetNonGroundEntitiesAtOfTypes(Cell.GetCell(cell.X, cell.Y + y, 0), ConstructionPlacableModule.BlockingGameEntityTypes).Where(entity => entity.CurrentState == GameEntityState.Usable).Any())
				{
					return true;
				}
			}
			return false;
		}

		protected override void CommitInternal()
		{
			// The data provider's update is committed and the entity made Usable before the
			// placable module commits, and the moved message then reports both the start cell and
			// the final cell.
			_entity.GetModule<IGameEntityDataProvider>().CommitUpdate();
			_entity.CurrentState = GameEntityState.Usable;
			_placableModule.PlacementCommit();
			_bus.Publish(new GalsaNia.Quatatia.Park.Messages.GameEntityMovedMessage(this, _entity, _startCell, _entity.Spatial.Cell));
		}

		protected override void CancelInternal()
		{
			// The entity moves back only if its cell changed, and the XOR flips it back only if
			// its flip state differs from the one at start.
			if (_entity.Spatial.Cell != _startCell)
			{
				_entity.Spatial.MoveTo(_startCell);
			}
			if (_entity.Spatial.Flipped ^ _startFlipped)
			{
				_entity.Spatial.Flip();
			}
			_entity.CurrentState = GameEntityState.Usable;
			_placableModule.PlacementCanceled();
		}

		protected override void CleanUp()
		{
			_started = false;
			_bus.Unsubscribe(_token);
			ClearInValidCells();
			ClearArrows();
		}

		protected void ClearInValidCells()
		{
			_bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			_bus.Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
		}

		protected void ClearArrows()
		{
			_bus.Publish(new ShowMoveArrowsMessage(this, Enumerable.Empty<Cell>(), ShowMoveArrowsMessage.Direction.None));
			if (_spawnedHighlightArrows)
			{
				_bus.Publish<ShowEntityHighlightArrowsMessage>(new ShowEntityHighlightArrowsMessage(this));
				_spawnedHighlightArrows = false;
			}
		}

		public virtual PlacementButtonProvider ButtonProvider { set { _buttons = value; } }

		protected override void OnCurrentCellSet(Cell cell, bool changed)
		{
			base.OnCurrentCellSet(cell, changed);

			if (!_started)
			{
				return;
			}

			Cell target;
			// The target is picked in one of three ways. An arrow click moves one step in its
			// direction and drops the reference. With no reference, the entity jumps to the
			// pointer cell. Otherwise it moves by the pointer's offset from the reference, which
			// then advances: with the reference at 5,5, the pointer now at 7,4 and the entity at
			// 10,10, the target is 12,9.
			if(_arrowDirection != Vector2.zero)
			{
				target = _entity.Spatial.Cell.Translated((int)_arrowDirection.x, (int)_arrowDirection.y, 0);
				_referenceCell = null;
				_arrowDirection = Vector2.zero;
			}
			else if(_referenceCell == null)
			{
				target = cell;
			}
			else{
				target = _entity.Spatial.Cell.Translated(cell.X - _referenceCell.X, cell.Y - _referenceCell.Y, 0);
				_referenceCell = cell;
			}

			MoveTo(target);

			RenewInvalidCells();
			RenewArrows();
			// Records that a cell was applied, so a later release in SetDown doesn't apply the
			// release cell again.
			_cellSet = true;
		}

		protected void MoveTo(Cell moveTarget)
		{
			// Clamps negative coordinates to 0 and sets the third coordinate to 0, so -2,3 becomes
			// 0,3.
			moveTarget = Cell.GetCell(Mathf.Max(0, moveTarget.X), Mathf.Max(0, moveTarget.Y), 0);
			_entity.Spatial.MoveTo(moveTarget);
		}

		protected virtual void RenewInvalidCells()
		{
			// Until ButtonProvider assigns _buttons, nothing is validated and _invalidReasons
			// keeps its previous value.
			if (!_buttons)
			{
				return;
			}

			var invalidCells = _placableModule.GetInvalidCells(out _invalidReasons);

			var invalid = invalidCells.Any();
			// Confirm is enabled only when no occupied cell is invalid; in the invalid case the
			// overlay splits the occupied cells into the invalid ones and the rest.
			_buttons.ConfirmEnabled = !invalid;
			if (invalid)
			{
				_bus.Publish(new ShowInvalidCellsMessage(this, invalidCells));
				_bus.Publish(new ShowValidCellsMessage(this, _placableModule.GetOccupiedCells().Except(invalidCells)));
			}
			else
			{
				_bus.Publish(new ShowValidCellsMessage(this, _placableModule.GetOccupiedCells()));
				_bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
			}
		}

		public void ShowPlacementReasons()
		{
			ShowMessages(_entity.Spatial.Cell);
		}

		protected IEntityManager EntityManager => ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;

		public override bool IsHotZone(Cell cell)
		{
			// Outside a drag, a cell is hot when its DistanceSqr to any occupied cell is at most
			// 8.01, so a value of 8 qualifies and 9 does not.
			return _drag || _entity.Spatial.OccupiedCells.Any(each => each.DistanceSqr(cell) <= 8.01);
		}

		public override bool ShouldScrollAtBorder => true;

		public override void SetDown(bool down, Cell cell)
		{
			base.SetDown(down, cell);
			// Once the pointer has been released, _drag stays false for the rest of the mode.
			_drag &= down;
			if (!down)
			{
				_referenceCell = null;
			}

			// A press inside the hot zone anchors relative movement, while a release before any
			// cell was set moves the entity straight to the release cell.
			if(down && IsHotZone(cell))
			{
				_referenceCell = cell;
			}
			else if(!down && !_cellSet)
			{
				OnCurrentCellSet(cell, true);
			}

			if (down || _invalidReasons == null)
			{
				return;
			}

			ShowMessages(cell);
		}

		private void ShowMessages(Cell cell)
		{
			var messages = _invalidReasons.Select(each => new ShowScrollingMessageMessage(this, Loca.Get(each.Display), Color.white, cell, new Vector2(), null));
			foreach (var current in messages)
			{
				_bus.Publish(current);
			}
		}

		public IEnumerable<Cell> OccupiedCells => _entity.Spatial.OccupiedCells;

		public void Flip()
		{
			_entity.Spatial.Flip();
			// Applies MoveTo again at the current cell after flipping, then refreshes the overlays
			// and shows the reasons.
			MoveTo(_entity.Spatial.Cell);
			RenewInvalidCells();
			RenewArrows();
			ShowPlacementReasons();
		}

		public bool EntityRemoveable()
		{
			if (_entity.HasModule<GalsaNia.Quatatia.Park.IRemovable>())
			{
				return _entity.GetModule<GalsaNia.Quatatia.Park.IRemovable>().Removable();
			}
			return false;
		}

		public bool CanMoveEntityToCave()
		{
			var decoModule = _entity.GetModule<DecorationDataProvider>();
			// Only decoration entities that have data and whose type is not TimeSkip qualify, and
			// then only when the user's EvoLevel is at least 3.
			if (decoModule != null && decoModule.Data != null && decoModule.Template.DecorationType != DecorationType.TimeSkip)
			{
				return ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel >= 3;
			}
			return false;
		}
	}
}

public class MoveMaterialSupplierInputMode : GalsaNia.Quatatia.Input.MoveEntityInputMode
{
	/// <summary>
	/// These fields have the same names as private fields in the base class and are captured in
	/// this constructor, not in Start.
	/// </summary>
	private Cell _startCell;
	private bool _startFlipped;
	private PlacementButtonProvider _buttons;
	private readonly GalsaNia.Quatatia.Payment.IPaymentManager _paymentManager;

	public MoveMaterialSupplierInputMode(GameEntity entity, bool drag, GalsaNia.Quatatia.Payment.IPaymentManager paymentManager)
		: base(entity, drag)
	{
		_startCell = entity.Spatial.Cell;
		_startFlipped = entity.Spatial.Flipped;
		_paymentManager = paymentManager;
	}

	public bool PremiumPayed { get; set; }

	protected override void CommitInternal()
	{
		MoveMaterialSupplierRequest request = new MoveMaterialSupplierRequest(_entity.GetModule<MaterialSupplierDataProvider>(), this);
		// Commit goes through a confirmation popup: accepting runs the payment request, and the
		// other callback cancels the move unless PremiumPayed has been set. This override does not
		// call the base CommitInternal.
		request.ShowConfirmationPopup(Loca.Get("popup_move_materialsupplier_title"), Loca.Get("popup_move_materialsupplier_content"), ((INotification _) => 
			{
				_paymentManager.ExecuteRequest(request);
			}), "berateradon",((INotification _) => {
				if (!PremiumPayed)
				{
					CancelInternal();
				}}), true);
	}

	/// <summary>
	/// Restores the cell and the flip state captured at construction.
	/// </summary>
	protected override void CancelInternal()
	{
		if (_entity.Spatial.Cell != _startCell)
		{
			_entity.Spatial.MoveTo(_startCell);
		}
		if (_entity.Spatial.Flipped ^ _startFlipped)
		{
			_entity.Spatial.Flip();
		}
		_entity.CurrentState = GameEntityState.Usable;
		_placableModule.PlacementCanceled();
	}

	public override PlacementButtonProvider ButtonProvider { set { _buttons = value; } }

	protected override void RenewInvalidCells()
	{
		if (!_buttons)
		{
			return;
		}

		var invalidCells = _placableModule.GetInvalidCells(out _invalidReasons);

		var invalid = invalidCells.Any();
		// Leaving the entity on its start cell counts as invalid, so Confirm stays disabled until
		// the entity has moved; the overlay still shows the module's own invalid cells.
		if (_entity.Spatial.Cell == _startCell)
		{
			invalid = true;
		}
		_buttons.ConfirmEnabled = !invalid;
		if (invalid)
		{
			_bus.Publish(new ShowInvalidCellsMessage(this, invalidCells));
			_bus.Publish(new ShowValidCellsMessage(this, _placableModule.GetOccupiedCells().Except(invalidCells)));
		}
		else
		{
			_bus.Publish(new ShowValidCellsMessage(this, _placableModule.GetOccupiedCells()));
			_bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
		}
	}
}
