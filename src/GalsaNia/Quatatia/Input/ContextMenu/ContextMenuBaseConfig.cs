/*
 * Holds the data for one context menu: its buttons and a callback for when it closes. Each button
 * has a label, an icon, a click delegate and flags that are true by default for being enabled and
 * for closing the menu on click.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public class ContextMenuBaseConfig : IContextMenuConfig
    {
        public IEnumerable<ContextMenuButtonConfig> Buttons { get; set; }
        public ContextMenuClosed OnClosed { get; set; }
    }

    public class ContextMenuButtonConfig
    {
        public string Label;
        public string Icon;
        public ContextMenuButton.ContextMenuButtonClicked ClickDelegate;
        public bool Enabled = true;
        public bool CloseOnClick = true;
    }
}
