/*
 * Supplies the cell currently shown by the world view.
 */
namespace GalsaNia.Core.Game.Input
{
    public interface IWorldPositionProvider
    {
        Cell GetCurrentWorldViewCell();
    }
}
