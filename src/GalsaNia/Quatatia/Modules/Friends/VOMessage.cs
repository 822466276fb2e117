/*
 * One friend message as deserialized from getMessages: the sender's id, the creation time and the
 * text.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GalsaNia.Quatatia.Modules.Friends
{


    public class VOMessage : IFriendMessage
    {
        public VOMessage() {}

        public MongoId Sender { get; set; }

        public EpochTime Created { get; set; }
        public string Message { get; set; }
    }
}
