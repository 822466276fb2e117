/*
 * Builds a game entity from the template with the given name.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Messages
{
    public interface IGameEntityFactory
    {
        GameEntity CreateEntity(string templatename);
    }
}
