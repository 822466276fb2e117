/*
 * A popup notification that stores its data, opens, closes, and takes buttons. It also keeps a
 * settable reference to a PopupManager.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
  public interface INotification
  {
    PopupManager Manager { get; set; }

    void SetData(INotificationData data);
    INotificationData GetData();
    void Close();
    void Open();

    void AddButtons (IEnumerable<NotificationButton> buttons);
  }
}
