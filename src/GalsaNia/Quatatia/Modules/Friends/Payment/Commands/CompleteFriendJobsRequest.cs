/*
 * Paid request that completes the jobs of a single friend. It sends the friend id and the
 * subject's job total under completeFriendJobs. On execution it tells the UI subject that the paid
 * jobs are done. It runs in an instant batch.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.Payment.Commands
{
    public class CompleteFriendJobsRequest : BasePaymentRequest<CompleteFriendJobsRequest>
    {
        public const string BUY_OPTION = "complete_friend_jobs";

        IFriend _friend;
        IFriendsUiSubject _subject;

        /// <summary>
        /// The base gets 1 as its count. The friend is taken from the subject here, so a later
        /// change to subject.Friend does not change the id sent.
        /// </summary>
        public CompleteFriendJobsRequest(IFriendsUiSubject subject, IBasePrice price) : base(price, 1)
        {
            _subject = subject;
            _friend = subject.Friend;
            _batchType = BatchType.Instant;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // The subject is notified only after the base execution step has run.
            _subject.PayedJobsDone();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("friend_id", _friend.Id);
            // TotalJobs is read from the subject when the transfer data is built, not at
            // construction.
            data.Add("jobs_done", _subject.TotalJobs);
        }

        public override string CommandName
        {
            get
            {
                return "completeFriendJobs";
            }
        }
    }
}
