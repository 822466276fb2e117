/*
 * A suggested friend from getFriendSuggestions: a numeric id, the login name, the level from
 * evolevel, and settings that hold the avatar id.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends
{


    public class VOFriendSuggestion
    {
        public VOFriendSuggestion() {}

        public int Id { get; set; }

        [JsonProperty("login")]
        public string Name { get; set; }
        [JsonProperty("evolevel")]
        public int Level { get; set; }

        public FriendSuggestionSettings Settings { get; set; }
    }
}
