/*
 * JSON shape of an offered package; a null RemainingTime means no timer, and TimeOfCreation
 * records realtimeSinceStartup when the object is built.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Alvario.Stonies.Payment
{
    public class VOPaymentPackage
    {
        [JsonProperty("package_name")]
        public string ProductIdentifier { get; set; }

        [JsonProperty("duration")]
        public float? RemainingTime { get; set; }

        public readonly float TimeOfCreation = Time.realtimeSinceStartup;
    }
}
