/*
 * Shape of the payment configuration reply as read by Newtonsoft.Json; each list maps to the
 * snake_case key in its JsonProperty attribute, and a key absent from the JSON leaves that list
 * null.
 */
using System.Collections.Generic;
using Quatatia.Alvario.PrimeDay;
using Newtonsoft.Json;

namespace Alvario.Stonies.Payment
{
    public class GetPaymentConfigResponse
    {
        [JsonProperty("payment_configs")]
        public List<VOPaymentConfig> PaymentConfigs;

        [JsonProperty("primeday_items")]
        public List<VOPrimeDayOfferTemplate> PrimeDayOffers;

        [JsonProperty("payment_items_v2")]
        public List<VOPaymentItem> PaymentItems;

        [JsonProperty("payment_items_config_v2")]
        public List<VOPaymentItemsConfig> PaymentItemsConfigs;
    }
}
