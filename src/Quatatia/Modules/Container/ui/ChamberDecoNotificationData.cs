/*
 * Popup payload: the standard notification fields plus the clicked tile's view data and its
 * container. DecoStorageChamberWindow sets only those last two, and the popup reads both to draw
 * itself and to act.
 */
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace Quatatia.Modules.Container.ui
{
    public class ChamberDecoNotificationData : INotificationData
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }

        public ChamberDecoViewData DecoViewData { get; set; }
        public ContainerModule Container { get; set; }
    }
}
