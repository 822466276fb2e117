namespace GalsaNia.Core.Game.Input
{
    // A mode that puts something on the grid; the input manager sets where it starts.
    public interface IStartPositionInputMode : IInputMode
    {
        Cell StartPosition { set; }
    }
}
