/*
 * A message to hide a context menu, carrying its sender and the menu's Type, which stays null when
 * omitted.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public class HideContextMenuMessage : MessageBase
    {
        public HideContextMenuMessage(object sender, Type contextMenu = null) : base(sender)
        {
            ContextMenu = contextMenu;
        }

        public Type ContextMenu { get; private set; }
    }
}
