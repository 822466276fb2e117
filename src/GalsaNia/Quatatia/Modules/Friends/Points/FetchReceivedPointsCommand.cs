/*
 * Command that fetches points a friend sent for one invite. Executing it extends or starts the
 * friend buff and applies the amount to the friend-point product right away, without waiting for a
 * server result. invite_id and amount are sent under fetchReceivedPoints.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends.Points
{
    public class FetchReceivedPointsCommand : AbstractCommand
    {
        MongoId _inviteId;
        int _amount;

        public FetchReceivedPointsCommand(MongoId inviteId, int amount)
        {
            _inviteId = inviteId;
            _amount = amount;
        }

        protected override void ExecuteCommand()
        {
            //buff doesn't start until the user collects the points, so we give him the full 5min
            if (_employeeManager.FriendBuffActiveTime == null || _employeeManager.FriendBuffActiveTime.GetRemainingSeconds() <= 0)
            {
                // No buff time yet, or none remaining, so a fresh window of 5 * 60 = 300 seconds
                // starts from now.
                _employeeManager.FriendBuffActiveTime = EpochTime.FromDelta(5 * 60);
            }
            else
            {
                // A buff that is still running is not restarted; Add is called on its existing
                // time with 300 seconds, so repeated collections stack.
                _employeeManager.FriendBuffActiveTime.Add(System.TimeSpan.FromSeconds(5 * 60));
            }

            var setBuff = new ProductsChanged();
            setBuff.ProductsChange = new System.Collections.Generic.List<ProductChanged>
            {
                new ProductChanged
                {
                    ProductId = "product_friend_point",
                    Amount = _amount,
                }
            };

            // The product update happens at execution, before any server response, unlike
            // FetchCollectedPointsCommand.
            _productManager.UpdateProducts(setBuff);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("invite_id", _inviteId);
            data.Add("amount", _amount);
        }

        public override string CommandName
        {
            get { return "fetchReceivedPoints"; }
        }
    }
}
