using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    // Holds the entities of one park and the cells each of them takes. An entity takes its
    // occupied cells when added, the spatial module moves them along as it moves, flips or turns,
    // and removal frees them. Adding and removing are announced on the message bus; a removed
    // entity's disposable modules are disposed. Every query returns a copy.
    public class EntityManager : IEntityManager, IDisposable
    {
        // Entities on this renderer layer lie flat on the ground and never stand in a cell's way.
        private const string GroundLayer = "Ground";

        private readonly IMessageBus _messageBus;
        private readonly List<GameEntity> _entities = new List<GameEntity>();
        private readonly HashSet<GameEntity> _lookup = new HashSet<GameEntity>();
        private readonly Dictionary<Cell, List<GameEntity>> _entitiesByCell = new Dictionary<Cell, List<GameEntity>>();

        public EntityManager(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        public void AddEntity(GameEntity entity)
        {
            if (entity == null || !_lookup.Add(entity))
            {
                return;
            }

            _entities.Add(entity);
            entity.EntityManager = this;
            TakeCells(entity, OccupiedCellsOf(entity));
            PublishAdded(entity);
        }

        public void RemoveEntity(GameEntity entity)
        {
            RemoveEntities(new[] { entity });
        }

        public void RemoveEntities(IEnumerable<GameEntity> entities)
        {
            var removed = new List<GameEntity>();
            foreach (var entity in entities.ToList())
            {
                if (entity == null || !_lookup.Remove(entity))
                {
                    continue;
                }

                _entities.Remove(entity);
                FreeCells(entity, OccupiedCellsOf(entity));
                removed.Add(entity);
            }

            if (removed.Count == 0)
            {
                return;
            }

            PublishRemoved(removed);
            foreach (var entity in removed)
            {
                DisposeModules(entity);
            }
        }

        public IEnumerable<GameEntity> GetEntities()
        {
            return _entities.ToList();
        }

        public IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type)
        {
            return _entities.Where(each => IsOfType(each, type)).ToList();
        }

        public IEnumerable<GameEntity> GetEntitiesOfTypes(IEnumerable<GameEntityType> types)
        {
            var typeList = types.ToList();
            return _entities.Where(each => typeList.Any(type => IsOfType(each, type))).ToList();
        }

        public IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer)
        {
            return _entities.Where(each => each.Renderer != null && each.Renderer.Layer == layer).ToList();
        }

        // The entities taking the cell, apart from ground entities; hidden ones only on request.
        public IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool includeHidden = false)
        {
            return EntitiesAt(cell).Where(each => !IsGround(each) && (includeHidden || each.CurrentState != GameEntityState.Hidden)).ToList();
        }

        // The entities of the given types taking the cell, apart from ground entities, hidden ones
        // included.
        public IEnumerable<GameEntity> GetNonGroundEntitiesAtOfTypes(Cell cell, IEnumerable<GameEntityType> types)
        {
            var typeList = types.ToList();
            return EntitiesAt(cell).Where(each => !IsGround(each) && typeList.Any(type => IsOfType(each, type))).ToList();
        }

        // Called by the spatial module after the entity's occupied cells changed.
        internal void UpdateCells(GameEntity entity, IEnumerable<Cell> oldCells)
        {
            if (!_lookup.Contains(entity))
            {
                return;
            }

            FreeCells(entity, oldCells);
            TakeCells(entity, OccupiedCellsOf(entity));
        }

        // Disposes the modules of all entities without announcing their removal.
        public void Dispose()
        {
            var entities = _entities.ToList();
            _entities.Clear();
            _lookup.Clear();
            _entitiesByCell.Clear();
            foreach (var entity in entities)
            {
                DisposeModules(entity);
            }
        }

        protected virtual void PublishAdded(GameEntity entity)
        {
            _messageBus.Publish(new EntitiesAddedMessage(this, new[] { entity }, entity.Renderer != null ? entity.Renderer.Layer : null));
        }

        protected virtual void PublishRemoved(IEnumerable<GameEntity> entities)
        {
            _messageBus.Publish(new EntitiesRemovedMessage(this, entities));
        }

        private IEnumerable<GameEntity> EntitiesAt(Cell cell)
        {
            List<GameEntity> entities;
            return cell != null && _entitiesByCell.TryGetValue(cell, out entities) ? entities : Enumerable.Empty<GameEntity>();
        }

        private void TakeCells(GameEntity entity, IEnumerable<Cell> cells)
        {
            foreach (var cell in cells)
            {
                List<GameEntity> entities;
                if (!_entitiesByCell.TryGetValue(cell, out entities))
                {
                    entities = new List<GameEntity>();
                    _entitiesByCell[cell] = entities;
                }

                if (!entities.Contains(entity))
                {
                    entities.Add(entity);
                }
            }
        }

        private void FreeCells(GameEntity entity, IEnumerable<Cell> cells)
        {
            foreach (var cell in cells)
            {
                List<GameEntity> entities;
                if (_entitiesByCell.TryGetValue(cell, out entities))
                {
                    entities.Remove(entity);
                    if (entities.Count == 0)
                    {
                        _entitiesByCell.Remove(cell);
                    }
                }
            }
        }

        private static IEnumerable<Cell> OccupiedCellsOf(GameEntity entity)
        {
            return entity.Spatial != null && entity.Spatial.OccupiedCells != null ? (IEnumerable<Cell>)entity.Spatial.OccupiedCells : Enumerable.Empty<Cell>();
        }

        // The type comes from the entity's ITemplateNameProviderModule.
        private static bool IsOfType(GameEntity entity, GameEntityType type)
        {
            var provider = entity.GetModule<ITemplateNameProviderModule>();
            return provider != null && Equals(provider.GameEntityType, type);
        }

        private static bool IsGround(GameEntity entity)
        {
            return entity.Renderer != null && entity.Renderer.Layer == GroundLayer;
        }

        private static void DisposeModules(GameEntity entity)
        {
            foreach (var module in entity.GetModules<IDisposable>())
            {
                module.Dispose();
            }
        }
    }
}
