/*
 * JSON data holder for one invite's pending points. Only InviteId has an explicit key, invite_id;
 * Received and Collected carry no JsonProperty, so the serializer's naming decides their keys.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.Points
{
    public class PointsToFetch
    {
        [JsonProperty("invite_id")]
        public MongoId InviteId { get; set; }
        public int Received { get; set; }
        public int Collected { get; set; }
    }

}
