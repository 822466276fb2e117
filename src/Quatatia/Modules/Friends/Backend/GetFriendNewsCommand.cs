/*
 * Fetches friend news as a backend command named "getFriendNews" that changes no local state and
 * adds no transfer data. When the batch result returns, ActionDone fills a new
 * GetFriendNewsResponse from the result's JSON. It then passes the response to the friends manager
 * found through the service locator, which forwards it to its helpers.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quatatia.Modules.Friends.Backend
{
	public class GetFriendNewsCommand : AbstractCommand
	{
		public GetFriendNewsCommand() {}

        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
        }

        public override string CommandName
        {
			get
            {
                return "getFriendNews";
			}
		}

        public override void ActionDone(ExecutionBatchResult result)
        {
            GetFriendNewsResponse response = new GetFriendNewsResponse();
            Converter.PopulateObject(response, result.data.ToString(Formatting.None));

            var friendsManager = ServiceLocator.Instance.GetService<IFriendsManager>();
            friendsManager.GetFriendNewsComplete(response);
        }
    }
}
