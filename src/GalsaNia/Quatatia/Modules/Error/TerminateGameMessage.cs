/*
 * Bus message with a terminate error type and an optional web error. The two-argument constructor
 * leaves Error null, so handlers must allow for that.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class TerminateGameMessage : MessageBase
    {
        public TerminateGameMessage(object sender, TerminateError type, WebError error)
            : base(sender)
        {
            ErrorType = type;
            Error = error;
        }

        public TerminateGameMessage(object sender, TerminateError type)
            : base(sender)
        {
            ErrorType = type;
        }

        public WebError Error { get; set; }

        public TerminateError ErrorType { get; set; }
    }
}
