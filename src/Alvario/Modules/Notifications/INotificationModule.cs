/*
 * Module contract for scheduling and cancelling AlvarioNotification local notifications, with
 * cancel-all and clear-all calls and an ErrorHandler event that follows the standard EventHandler
 * pattern.
 */
namespace Alvario.Modules.Notifications {
  using System;

  using Core;
  
  public interface INotificationModule : IModule {
    event EventHandler<NotificationModuleEventArgs> ErrorHandler;

    void ScheduleLocalNotification(AlvarioNotification notification);

    void CancelLocalNotification(AlvarioNotification notification);

    void CancelAllLocalNotifications();
    void ClearAllNotifications();
  }
}
