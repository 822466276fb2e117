/*
 * Reply to accepting a friend invite: whether it succeeded and, in Reason, the validation state
 * returned.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class AcceptInviteResult
    {
        public AcceptInviteResult() {}

        public bool Success { get; set; }
        public ValidateInviteState Reason { get; set; }
    }
}
