using System;
using Newtonsoft.Json;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// One call on the wire: {"id":..,"service":..,"method":..,"params":[..]}, sent as the body of
    /// one HTTP POST to the endpoint.
    /// </summary>
    public class WebMessage
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("params")]
        public object[] Params { get; set; }

        [JsonIgnore]
        public string Body { get; set; }

        /// <summary>
        /// Receives the response body once the server answered.
        /// </summary>
        [JsonIgnore]
        public Action<string> Responded { get; set; }

        /// <summary>
        /// Receives the transport error once every attempt failed.
        /// </summary>
        [JsonIgnore]
        public Action<string> Failed { get; set; }
    }
}
