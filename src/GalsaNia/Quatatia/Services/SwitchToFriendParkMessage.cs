/*
 * Immutable message bus payload asking for a switch to the park of the user with the given id,
 * carrying the sender and a callback; all values are set once in the constructor.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Services
{
    public class SwitchToFriendParkMessage : IMessage
    {
        private readonly System.Object _sender;
        private readonly string _userId;
        private readonly System.Action _callback;

        public SwitchToFriendParkMessage(object sender, string userId, Action callback)
        {
            _sender = sender;
            _userId = userId;
            _callback = callback;
        }

        public object Sender
        {
            get { return _sender; }
        }

        public string UserId
        {
            get { return _userId; }
        }

        public Action Callback
        {
            get { return _callback; }
        }
    }
}
