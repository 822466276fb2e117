/*
 * Reply to createInvite: a success flag, whether the input was an email, the resolved login and
 * email, and the validation state.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class ValidateInviteResult
    {
        public ValidateInviteResult() {}

        public bool Success;
        public bool IsEmail;
        [JsonProperty("login")]
        public string Username;
        public ValidateInviteState State;
        public string Email;
    }
}
