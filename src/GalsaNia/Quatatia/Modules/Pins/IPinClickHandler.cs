/*
 * Reports whether it handles a given pin and handles a click on that pin for an entity.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public interface IPinClickHandler
    {
        bool HandlesPinClick(PinConfig pin);
        void HandlePinClick(PinConfig pin, GameEntity entity);
    }
}
