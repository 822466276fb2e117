using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// The answer to extendPark: the unlocked extension and the park objects that come with it,
    /// in the lists of a park.
    /// </summary>
    public class ExtendParkResponse : VOPark
    {
        [JsonProperty("extension_id")]
        public string ExtensionId { get; set; }
    }
}
