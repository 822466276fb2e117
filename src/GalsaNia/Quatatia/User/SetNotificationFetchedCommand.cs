/*
 * A server command that marks one notification as fetched. It sends the notification id under
 * "notification_id" and the caller's parameter dictionary under "param". When the reply arrives,
 * ActionDone reads the reply data as a MongoId and passes it to the backend notification manager's
 * completion handler.
 */
using System.Collections.Generic;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.User
{
    public class SetNotificationFetchedCommand : AbstractCommand
    {
        public readonly MongoId Id;
        public readonly Dictionary<string, object> Params;
        
        public SetNotificationFetchedCommand(MongoId id, Dictionary<string, object> parameter)
        {
            this.Id = id;
            // Only the dictionary reference is stored, so changes the caller makes before the
            // request is serialized will show up in "param".
            this.Params = parameter;
        }
        
        protected override void ExecuteCommand() { }

        protected override void AddTransferData(Dictionary<string, object> data) 
        {
            data.Add("notification_id", Id);
            data.Add("param", Params);
        }
        
        public override string CommandName => "setNotificationFetched";

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            IBackendNotificationManager notificationManager = ServiceLocator.Instance.GetService<IBackendNotificationManager>();
            notificationManager.SetNotificationFetched_OnComplete(result.data.ToObject<MongoId>());
        }
    }
}
