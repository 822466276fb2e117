/*
 * Entity-bound pin source that reacts to clicks on a pin config and hides pins.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public interface IPinProvider
    {
        void PinClicked(PinConfig config);
        GameEntity Entity { get; }
        void HidePin(PinConfig config);
    }
}
