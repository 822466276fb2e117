/*
 * Declares how entities are added, removed and looked up by type, renderer layer or cell. The cell
 * lookups skip ground entities and, by default, hidden ones. Cell tracking is fed by
 * SpatialModule, which calls UpdateCells on the concrete EntityManager rather than through this
 * interface.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    public interface IEntityManager
    {
        void AddEntity(GameEntity entity);

        void RemoveEntity(GameEntity entity);

        void RemoveEntities(IEnumerable<GameEntity> entities);

        IEnumerable<GameEntity> GetEntities();

        IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type);

        IEnumerable<GameEntity> GetEntitiesOfTypes(IEnumerable<GameEntityType> types);

        IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer);

        IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool includeHidden = false);

        IEnumerable<GameEntity> GetNonGroundEntitiesAtOfTypes(Cell cell, IEnumerable<GameEntityType> types);
    }
}
