/*
 * Message bus payload asking for a switch back to the player's own park, carrying the sender, a
 * callback and a delay for the friends window; the fields have no setters, so the values given to
 * the constructor are final.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Services
{
    public class SwitchToOwnParkMessage : IMessage
    {
        private readonly System.Object _sender;
        private System.Action _callback;
        private float _friendsWindowDelay;

        public SwitchToOwnParkMessage(object sender, Action callback, float friendsWindowDelay)
        {
            _sender = sender;
            _callback = callback;
            _friendsWindowDelay = friendsWindowDelay;
        }

        public float FriendsWindowDelay
        {
            get { return _friendsWindowDelay; }
        }

        public object Sender
        {
            get { return _sender; }
        }

        public Action Callback
        {
            get { return _callback; }
        }
    }
}
