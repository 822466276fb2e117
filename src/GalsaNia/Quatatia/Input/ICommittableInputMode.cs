/*
 * Input mode with a set-only button provider that answers removal and cave-move checks.
 */
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input
{
    public interface ICommittableInputMode
    {
        PlacementButtonProvider ButtonProvider { set; }

        bool EntityRemoveable();

        bool CanMoveEntityToCave();
    }
}
