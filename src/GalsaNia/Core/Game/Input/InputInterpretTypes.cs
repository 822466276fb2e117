using System;

namespace GalsaNia.Core.Game.Input
{
    // The kinds of park input, with the same bits as AllowedInput: click, press and hold, drop.
    [Flags]
    public enum InputInterpretTypes : uint
    {
        BASIC = 1,
        HOLD_DOWN = 2,
        DRAG_DROP = 4
    }
}
