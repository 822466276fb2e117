/*
 * Gets called with the previous and the new state whenever an entity's state changes.
 */
namespace GalsaNia.Core.Game.Entities
{
    public interface IGameEntityStateListener
    {
        void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState);
    }
}
