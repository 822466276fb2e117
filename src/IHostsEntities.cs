/*
 * Entity module that decides whether and how it can host other entities.
 */
using GalsaNia.Core.Game.Entities;

public interface IHostsEntities : IGameEntityModule
{
    bool CanHost(GameEntity entity);
    bool HasActualSpaceFor(GameEntity entity);
    bool CanHostType(GameEntity entity);
    bool ShowRedArrowFor(GameEntity entity);
}
