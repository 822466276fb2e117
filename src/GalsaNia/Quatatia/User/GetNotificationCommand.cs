/*
 * A server command that fetches the user's notifications. It sends no extra fields. When the
 * result arrives, it turns the reply data into a GetNotificationsResponse and passes it to
 * UserService's OnGetNotificationsComplete callback.
 */
using System.Collections.Generic;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;

namespace GalsaNia.Quatatia.User
{
    public class GetNotificationCommand : AbstractCommand
    {
        public GetNotificationCommand()
        {
            
        }

        protected override void ExecuteCommand() { }

        protected override void AddTransferData(Dictionary<string, object> data) { }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            GetNotificationsResponse response = result.data.ToObject<GetNotificationsResponse>();

            UserService userService = ServiceLocator.Instance.GetService<UserService>();
            // The null-conditional call means the response is quietly dropped if no callback is
            // assigned.
            userService.OnGetNotificationsComplete?.Invoke(response);
        }

        public override string CommandName => "getNotifications";
    }
}
