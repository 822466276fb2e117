/*
 * Message asking for focus on a grid cell, with a flag for whether to tween there; the sender is
 * passed to MessageBase.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class FocusMessage : MessageBase
{
    private readonly Cell _cell;
    private readonly bool _tween;

    public FocusMessage(Cell cell, object sender, bool tween=true) : base(sender)
    {
        _cell = cell;
        _tween = tween;
    }

    public Cell Cell
    {
        get { return _cell; }
    }

    public bool Tween
    {
        get { return _tween; }
    }
}
