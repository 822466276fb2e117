/*
 * Paid request that completes jobs for every accepted friend the user has not yet helped. The
 * count passed to the base is the number of such friends. When the action is done, it starts a
 * collected-points fetch for each of them and then publishes a FriendRemovedMessage.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Friends.Points;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using Galsania.Quatatia.WebServices.DataTransfer;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Friends.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class CompleteAllFriendJobsRequestCommand : BasePaymentRequest<CompleteAllFriendJobsRequestCommand>
    {
        public const string BUY_OPTION = "complete_all_friend_jobs";

        private List<IFriend> _friends;

        /// <summary>
        /// The count is the number of accepted friends the user has not helped. For example, five
        /// friends with three accepted and one of those already helped gives 2.
        /// </summary>
        public CompleteAllFriendJobsRequestCommand(List<IFriend> friends, IBasePrice price) : base(price, (uint)friends.Where(each => each.State == FriendState.Accepted && !each.Relation.HelpedFriend(each.Id)).Count())
        {
            _batchType = BatchType.Instant;
            _friends = friends;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
        }

        public override string CommandName
        {
            get { return "completeAllFriendJobs"; }
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            // The same filter is evaluated again here, so it uses the friends' state at completion
            // time rather than at construction.
            foreach (var each in _friends.Where(each => each.State == FriendState.Accepted && !each.Relation.HelpedFriend(each.Id)))
            {
                // Points are the friend level plus all four age counts. Level 3 with counts 2, 1,
                // 4 and 0 gives 10.
                int points = each.FriendLevel + (each.ChildCount + each.TeenCount + each.AdultCount + each.OldCount);
                FetchCollectedPointsCommand command = new FetchCollectedPointsCommand(each.Relation.Id, points);
                // Each friend's points go through a separate FetchCollectedPointsCommand, executed
                // one after another in this loop.
                command.Execute();
            }
            _messageBus.Publish(new FriendRemovedMessage(this));
        }
    }
}
