/*
 * Fixed scrolling-message state for one cell. The stored key is the text, cell (3, 5) maps to
 * world (3, 0, -5), and Kill keeps no handlers, so it never fires.
 */
using GalsaNia.Core.Game;
using UnityEngine;

public class ScrollingMessageStateProvider : IScrollingMessageStateProvider
{
    private readonly string _locakey;
    private readonly Cell _cell;

    public ScrollingMessageStateProvider(string locakey, Cell cell)
    {
        _locakey = locakey;
        _cell = cell;
    }

    public string Text
    {
        get { return _locakey; }
    }

    public Cell Cell
    {
        get { return _cell; }
    }

    public Vector3 WorldPosition
    {
        get { return new Vector3(Cell.X, 0f, -Cell.Y); }
    }

    public event System.EventHandler Kill
    {
        add {  }
        remove {  }
    }
}
