/*
 * Handles backend notifications through handlers registered per integer type. Each handler maps a
 * VOBackendNotification to a NotificationConfig. Notifications are marked fetched by MongoId
 * through three overloads that add parameters and then a completion callback.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
  /// <summary>
  /// Parameterless callback taken by the third SetNotificationFetched overload.
  /// </summary>
  public delegate void NotificationFetchedHandler();

  /// <summary>
  /// Returns the popup configuration to use for the given backend notification.
  /// </summary>
  public delegate NotificationConfig BackendNotificationHandler(VOBackendNotification notification);

  public interface IBackendNotificationManager
  {
    void AddNotificationHandler(int type, BackendNotificationHandler handler);

    void RefreshNotifications();

    void SetNotificationFetched(MongoId id);

    void SetNotificationFetched(MongoId id, Dictionary<string, object> param);

    void SetNotificationFetched(MongoId id, Dictionary<string, object> param, NotificationFetchedHandler onFetched);

    void SetNotificationFetched_OnComplete(MongoId id);
  }
}
