/*
 * Shop item filled from JSON, with its id read from "_id". It carries rewards and a price. Its
 * name and description are looked up by id on first read and then cached.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Shop
{
    public class VOShopItem : IShopItem
    {
        private string _translation;
        private string _descriptionTranslation;

        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        public List<Rewards.VOReward> Rewards { get; set; }

        public IBasePrice Price { get; set; }

        public string Translation
        {
            get
            {
                // The lookup runs once, on the first read. The key uses Id's string form, and
                // later changes to Id don't update the cached text.
                if (_translation == null)
                {
                    _translation = Loca.Get("shop_item_" + Id + "_name");
                }
                return _translation;
            }
        }


        public string DescriptionTranslation
        {
            get
            {
                if (_descriptionTranslation == null)
                {
                    _descriptionTranslation = Loca.Get("shop_item_" + Id + "_description");
                }
                return _descriptionTranslation;
            }
        }
    }
}
