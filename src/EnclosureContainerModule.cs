/*
 * Tracks the entities held inside an enclosure entity and decides whether an animal may be placed
 * there. The set is changed only through RegisterContainedEntity and RemoveContainedEntity. When
 * the message bus reports that Owner moved, or the enclosure's spatial listener reports a move,
 * every contained entity is scattered onto random cells around the enclosure's center. A flip
 * mirrors the contained entities instead. CanHost runs the animal checks (space, roommate limit
 * and species) and accepts the entity only when no cell is reported invalid.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park.Messages;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnclosureContainerModule : ISpatialStateListener, IHostsEntities, IGameEntityModule
{
	private readonly GameEntity _entity;

	private EnclosureDataProvider _dataProvider;

	private readonly HashSet<GameEntity> _containedObjects;

	private CellSet _innerCells;

	private IMessageBus _bus;

	public GameEntity Owner
	{
		get;
		set;
	}

	public CellSet ValidCells => _innerCells;

	public EnclosureContainerModule(GameEntity entity, CellSet innerCells, EnclosureDataProvider data, IMessageBus bus)
	{
		_entity = entity;
		_containedObjects = new HashSet<GameEntity>();
		_innerCells = innerCells.Clone();
		_dataProvider = data;
		_bus = bus;
		_bus.Subscribe(delegate(GameEntityMovedMessage entityMovedMessage)
		{
			OnEntityMovedMessage(entityMovedMessage);
		});
	}

	private void OnEntityMovedMessage(GameEntityMovedMessage entityMovedMessage)
	{
		// Compares references through object, so snapping runs only for the message whose entity
		// is exactly Owner; moves of other entities are ignored.
		if (!((object)entityMovedMessage.GameEntity != Owner))
		{
			SnapAnimalsIntoEnclosure();
		}
	}

	public void RegisterContainedEntity(GameEntity entity)
	{
		// Registering the same entity again leaves a single entry.
		if (_containedObjects.Contains(entity))
		{
			return;
		}
		_containedObjects.Add(entity);
	}

	public void RemoveContainedEntity(GameEntity entity)
	{
		if (_containedObjects.Contains(entity))
		{
			_containedObjects.Remove(entity);
		}
	}

	public IEnumerable<T> GetContainedModules<T>()
	{
		// Deferred query: it flattens every module of type T from every contained entity, and it
		// reads the set when enumerated, not when called.
		return _containedObjects.SelectMany((GameEntity each) => each.GetModules<T>());
	}

	private static bool AreSameSpecies(AnimalDataProvider one, AnimalDataProvider other)
	{
		return one.Template.id == other.Template.id;
	}

	public AnimalDataProvider GetAnyAnimal()
	{
		// Returns the animal of whichever contained entity the set yields first with an
		// AnimalDataProvider, or null when none has one; the set gives no ordering, so any animal
		// may come back.
		AnimalDataProvider animalDataProvider = (from each in _containedObjects.Select((GameEntity each) => each.GetModule<AnimalDataProvider>())
			where each != null
			select each).FirstOrDefault();
		return animalDataProvider;
	}

	void ISpatialStateListener.OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
	{
		SnapAnimalsIntoEnclosure();
	}

	private void SnapAnimalsIntoEnclosure()
	{
		// Unity's integer Random.Range excludes the upper bound, so each axis gets an offset of
		// -1, 0 or 1; with the center at (10,5) an entity lands somewhere in x 9..11, y 4..6, at
		// height 0.
		foreach (GameEntity containedObject in _containedObjects)
		{
			containedObject.Spatial.MoveTo((float)(_entity.Spatial.CenterCell.X + Random.Range(-1, 2)), (float)(_entity.Spatial.CenterCell.Y + Random.Range(-1, 2)), 0f);
		}
	}

	void ISpatialStateListener.OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
	{
		// Each contained entity is flipped, then its cell is taken into the enclosure's local
		// frame, flipped there and taken back, so it keeps its mirrored place inside the
		// enclosure.
		foreach (SpatialModule item in _containedObjects.Select((GameEntity each) => each.Spatial))
		{
			item.Flip();
			item.MoveTo(_entity.Spatial.ToGlobal(_entity.Spatial.ToLocal(item.Cell).Flipped()));
		}
	}

	void ISpatialStateListener.OnDeformed(IEnumerable<Cell> oldOccupiedCells)
	{
	}

	public bool CanHost(GameEntity entity)
	{
		IEnumerable<NotPlacableReason> reasons;
		// The reasons are built but dropped; only whether any invalid cell exists decides the
		// result.
		return !GetInvalidCells(entity, out reasons).Any();
	}

	private IEnumerable<Cell> GetInvalidCells(GameEntity entity, out IEnumerable<NotPlacableReason> reasons)
	{
		List<NotPlacableReason> reasonsList = new List<NotPlacableReason>();
		List<Cell> cellList = new List<Cell>();
		reasons = reasonsList;
		if (entity.HasModule<AnimalDataProvider>())
		{
			return GetAnimalInvalidCells(entity, reasonsList, cellList);
		}
		// A non-animal is refused outright, with every cell it occupies reported invalid.
		reasonsList.Add(NotPlacableReason.NotAnAnimal);
		return entity.Spatial.OccupiedCells;
	}

	private IEnumerable<Cell> GetAnimalInvalidCells(GameEntity entity, List<NotPlacableReason> reasonsList, List<Cell> cellList)
	{
		AnimalDataProvider dataProvider = entity.GetModule<AnimalDataProvider>();
		List<AnimalDataProvider> containedAnimals = _containedObjects.SelectMany((GameEntity each) => each.GetModules<AnimalDataProvider>()).ToList();
		// Removing the candidate's own provider keeps an animal that is already inside from
		// counting itself as a roommate when it is checked again.
		containedAnimals.Remove(entity.GetModule<AnimalDataProvider>());
		if (!HasActualSpaceFor(entity))
		{
			// Chooses the reason for a failed space check: if the other animals already reach the
			// candidate's max_roommates the limit is blamed, otherwise the lack of room.
			if (containedAnimals.Count >= dataProvider.Template.TameInfo.max_roommates)
			{
				reasonsList.Add(NotPlacableReason.TooManyRoomMates);
			}
			else
			{
				reasonsList.Add(NotPlacableReason.NotEnoughPlace);
			}
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}
		AnimalDataProvider firstAnimal = containedAnimals.FirstOrDefault();
		// The species is compared only against the first remaining animal, so one differing
		// species anywhere else in the set may go unnoticed.
		if (firstAnimal != null && !AreSameSpecies(firstAnimal, dataProvider))
		{
			reasonsList.Add(NotPlacableReason.WrongSpecies);
			cellList.AddRange(entity.Spatial.OccupiedCells);
		}
		// Both failures add the same occupied cells, so Distinct keeps each cell once.
		return cellList.Distinct();
	}

	public bool HasActualSpaceFor(GameEntity entity)
	{
		if (!entity.HasModule<AnimalDataProvider>())
		{
			return false;
		}
		// The candidate is excluded by reference, so moving an animal inside its own enclosure
		// does not count it twice.
		IEnumerable<AnimalDataProvider> enumerable = _containedObjects.Where((GameEntity each) => each != entity).Select((GameEntity each) => each.GetModule<AnimalDataProvider>());
		int num = enumerable.Sum((AnimalDataProvider e) => e.Template.TameInfo.required_space);
		num += entity.GetModule<AnimalDataProvider>().Template.TameInfo.required_space;
		// Example: Space 10, two other animals needing 3 each and a candidate needing 3 give 9,
		// which fits; with max_roommates 3 the two others are under the limit, so the result is
		// true.
		return _dataProvider.Template.Space >= num && enumerable.Count() < entity.GetModule<AnimalDataProvider>().Template.TameInfo.max_roommates;
	}

	public bool CanHostType(GameEntity entity)
	{
		AnimalDataProvider anyAnimal = GetAnyAnimal();
		// True only for an animal when the enclosure holds no animal yet or holds one whose
		// template id matches.
		if (entity.HasModule<AnimalDataProvider>() && (anyAnimal == null || AreSameSpecies(anyAnimal, entity.GetModule<AnimalDataProvider>())))
		{
			return true;
		}
		return false;
	}

	public bool ShowRedArrowFor(GameEntity entity)
	{
		return entity.HasModule<AnimalDataProvider>();
	}
}
