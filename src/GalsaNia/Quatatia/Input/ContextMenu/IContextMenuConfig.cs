/*
 * Context menu setup: its buttons and a closed callback that is a plain delegate property, so
 * assigning it replaces any earlier handler instead of adding one.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public delegate void ContextMenuClosed ();

    public interface IContextMenuConfig
    {
        IEnumerable<ContextMenuButtonConfig> Buttons { get; }

        ContextMenuClosed OnClosed { get; set; }
    }
}
