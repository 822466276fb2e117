/*
 * Settings sent with a friend suggestion; the only one is the avatar id, mapped from avatar_id.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendSuggestionSettings
    {
        public FriendSuggestionSettings() {}

        [JsonProperty("avatar_id")]
        public string AvatarId { get; set; }
    }
}
