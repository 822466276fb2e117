/*
 * Declares one input mode. Start begins it and Commit or Cancel ends it, while the other calls
 * feed it cells, presses and entity events.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    public interface IInputMode
    {
        void Start();

        void Commit();

        void Cancel();

        void SetCurrentCell(Cell cell);

        void SetDown(bool down, Cell cell);

        void OnClicked(Cell cell);

        void OnEntitySelected(GameEntity entity);

        void OnEntityHeldDown(GameEntity entity);

        bool IsHotZone(Cell cell);

        bool ShouldScrollAtBorder { get; }
    }
}
