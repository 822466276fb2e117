/*
 * Instant command that asks the server to collect friend points for one invite, sending invite_id
 * and amount. The local friend-point product is updated only in ActionDone, and only when the
 * server result reports success.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.Points
{
    public class FetchCollectedPointsCommand : AbstractCommand
    {
        private MongoId _inviteId;
        private int _amount;

        public FetchCollectedPointsCommand(MongoId inviteId, int amount)
        {
            _batchType = BatchType.Instant;
            _inviteId = inviteId;
            _amount = amount;
        }

        /// <summary>
        /// Nothing happens locally at execution; any product update waits for the server result in
        /// ActionDone.
        /// </summary>
        protected override void ExecuteCommand()
        {
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            // On a failed result, no product update is made.
            if (!result.success)
            {
                return;
            }

            var data = new ProductsChanged
            {
                ProductsChange = new List<ProductChanged>
                {
                    new ProductChanged
                    {
                        ProductId = "product_friend_point",
                        Amount = _amount
                    }
                }
            };
            // A single ProductChanged entry for product_friend_point carries the amount given at
            // construction.
            _productManager.UpdateProducts(data);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("invite_id", _inviteId);
            data.Add("amount", _amount);
        }

        public override string CommandName
        {
            get { return "fetchCollectedPoints"; }
        }
    }
}
