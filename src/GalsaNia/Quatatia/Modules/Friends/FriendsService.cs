/*
 * Wraps the backend's "friends" service. Each remote method has a typed UpJsonCall field that
 * holds the call and its result type. Each public method creates a message, lets the call fill in
 * its arguments, and queues it on RemoteServices. Results arrive through the calls' OnComplete
 * events, as FriendsManager uses with getFriends. Friend news is the exception: it runs a
 * GetFriendNewsCommand instead of queuing a call.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Mongo;
using Quatatia.Modules.Friends.Backend;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendsService : BaseService
    {
        /// <summary>
        /// The fields are readonly and set once in the constructor. FriendsManager subscribes to
        /// getFriends.OnComplete through this public field.
        /// </summary>
        public readonly UpJsonCall<GetFriendsResult> getFriends;
        public readonly UpJsonCall<List<VOFriendSuggestion>> getFriendSuggestions;
        public readonly UpJsonCall<ValidateInviteResult> createInvite;
        public readonly UpJsonCall<AcceptInviteResult> acceptInvite;
        public readonly UpJsonCall<bool> deleteInvite;
        public readonly UpJsonCall<FriendMessageResult> sendMessage;
        public readonly UpJsonCall<List<VOMessage>> getMessages;
        public readonly UpJsonCall<JobDoneResult> jobDone;

        public FriendsService (IRemoteServices remoting)
            : base(remoting, "friends")
        {
            getFriends = new UpJsonCall<GetFriendsResult>(this, "getFriends");
            getFriendSuggestions = new UpJsonCall<List<VOFriendSuggestion>>(this, "getFriendSuggestions");
            createInvite = new UpJsonCall<ValidateInviteResult>(this, "createInvite");
            acceptInvite = new UpJsonCall<AcceptInviteResult>(this, "acceptInvite");
            // The field deleteInvite calls the remote method "removeInvite", so field and remote
            // names differ here.
            deleteInvite = new UpJsonCall<bool>(this, "removeInvite");
            sendMessage = new UpJsonCall<FriendMessageResult>(this, "sendMessage");
            getMessages = new UpJsonCall<List<VOMessage>>(this, "getMessages");
            jobDone = new UpJsonCall<JobDoneResult>(this, "jobDone");
        }

        public void GetFriendNews()
        {
            // A new command is built and executed on each call. Its reply is handled in
            // GetFriendNewsCommand.ActionDone, not through an UpJsonCall event.
            var command = new GetFriendNewsCommand();
            command.Execute();
        }

        /// <summary>
        /// Arguments are passed as count, then offset. FriendsManager passes MaxFriendSlots and 0.
        /// </summary>
        public void GetFriends(int count, int offset)
        {
            var message = RemoteServices.CreateMessage();
            getFriends.PrepareMessage (message, count, offset);
            // The reply is delivered through getFriends.OnComplete, which FriendsManager handles.
            RemoteServices.QueueMessage (getFriends, message);
        }

        public void GetFriendSuggestions()
        {
            var message = RemoteServices.CreateMessage();
            getFriendSuggestions.PrepareMessage (message);
            RemoteServices.QueueMessage (getFriendSuggestions, message);
        }

        public void CreateInvite(string name)
        {
            var message = RemoteServices.CreateMessage();
            createInvite.PrepareMessage (message, name);
            RemoteServices.QueueMessage(createInvite, message);
        }

        public void AcceptInvite(string inviteId)
        {
            var message = RemoteServices.CreateMessage();
            acceptInvite.PrepareMessage(message, inviteId);
            RemoteServices.QueueMessage(acceptInvite, message);
        }

        public void DeleteInvite(string inviteId)
        {
            var message = RemoteServices.CreateMessage();
            deleteInvite.PrepareMessage(message, inviteId);
            RemoteServices.QueueMessage(deleteInvite, message);
        }

        /// <summary>
        /// Both the invite id and the content go into the message in that order. The reply is a
        /// FriendMessageResult.
        /// </summary>
        public void SendMessage(string inviteId, string content)
        {
            var message = RemoteServices.CreateMessage();
            sendMessage.PrepareMessage(message, inviteId, content);
            RemoteServices.QueueMessage(sendMessage, message);
        }

        public void GetMessages(string inviteId)
        {
            var message = RemoteServices.CreateMessage();
            getMessages.PrepareMessage(message, inviteId);
            RemoteServices.QueueMessage(getMessages, message);
        }

        /// <summary>
        /// The count is sent as given. The reply, a JobDoneResult, reports the granted points and
        /// the invite id.
        /// </summary>
        public void JobDone(string inviteId, int jobDoneCount)
        {
            var message = RemoteServices.CreateMessage();
            jobDone.PrepareMessage(message, inviteId, jobDoneCount);
            RemoteServices.QueueMessage(jobDone, message);
        }
    }
}
