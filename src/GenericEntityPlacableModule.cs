/*
 * Works out which cells stop an entity from being placed, and keeps the last answer in two lists
 * that are reused. Every move, flip or deform reported to it as a spatial listener, and every
 * GetInvalidCells call, clears and refills those lists. An occupied cell counts as invalid when
 * another non-ground entity stands on it, when the extension manager reports its position locked,
 * or when the path network marks it statically blocked. Any invalid cell adds the single reason
 * PlaceOccupied. Subclasses can change the cell search or the renewal through the virtual methods.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;

internal class GenericEntityPlacableModule : IPlacableModule, ISpatialStateListener
{
	protected readonly GameEntity _entity;

	protected readonly IInstanceManager _instanceManager;

	private readonly List<Cell> _invalidCells;

	private readonly List<NotPlacableReason> _reasons;

	public GenericEntityPlacableModule(GameEntity entity, IInstanceManager instanceManager)
	{
		_instanceManager = instanceManager;
		_entity = entity;
		_invalidCells = new List<Cell>();
		_reasons = new List<NotPlacableReason>();
	}

	/// <summary>
	/// Runs the check again and returns the lists filled by this call.
	/// </summary>
	public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
	{
		RenewInvalidCellsAndReasons();
		// The caller receives the module's own lists, so their contents change whenever a later
		// spatial event renews them.
		reasons = _reasons;
		return _invalidCells;
	}

	public virtual void PlacementCanceled()
	{
	}

	public virtual void PlacementCommit()
	{
	}

	public IEnumerable<Cell> GetOccupiedCells()
	{
		return _entity.Spatial.OccupiedCells;
	}

	public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
	{
		RenewInvalidCellsAndReasons();
	}

	public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
	{
		RenewInvalidCellsAndReasons();
	}

	public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
	{
		RenewInvalidCellsAndReasons();
	}

	protected virtual void RenewInvalidCellsAndReasons()
	{
		_reasons.Clear();
		_invalidCells.Clear();
		// The deferred query from FindInvalidCells is evaluated here, against the entity's state
		// at this moment.
		_invalidCells.AddRange(FindInvalidCells());
		if (_invalidCells.Any())
		{
			_reasons.Add(NotPlacableReason.PlaceOccupied);
		}
	}

	protected virtual IEnumerable<Cell> FindInvalidCells()
	{
		return GetInvalidCells();
	}

	private IEnumerable<Cell> GetInvalidCells(Cell pos = null)
	{
		if (pos == null)
		{
			pos = _entity.Spatial.Cell;
		}
		// Shifts every occupied cell by how far pos lies from the entity's cell; with pos (12,7)
		// and the entity at (10,7) each cell is tested two columns to the right, and with no pos
		// the offset is zero.
		int cellOffsetX = pos.X - _entity.Spatial.Cell.X;
		int cellOffsetY = pos.Y - _entity.Spatial.Cell.Y;
		IExtensionManager extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
		PathNetwork pathNetwork = _instanceManager.Own.PathNetwork;
		// The entity itself is excepted, so its own presence on a cell never makes that cell
		// invalid.
		return from each in _entity.Spatial.OccupiedCells
			where _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(cellOffsetX, cellOffsetY)).Except(new GameEntity[1] { _entity }).Any() || !extensionManager.IsPositionUnlocked(each.X + cellOffsetX, each.Y + cellOffsetY) || pathNetwork.IsCellStaticallyBlocked(each)
			select each;
	}
}
