/*
 * Lets a module learn which entity it is attached to through Owner.
 */
namespace GalsaNia.Core.Game.Entities
{
    public interface IGameEntityModule
    {
        GameEntity Owner { get; set; }
    }
}
