/*
 * Carries the state of one production slot of a building: what is planned, how many runs, when it
 * completes, and whether it has started or is locked. The derived members combine this state with
 * the assigned conversion. MayProduce allows planning while the slot is idle and unlocked.
 * GetAcceleratePrice scales a price by the quantity, and HasAllResources checks stock for the
 * whole batch.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    /**
     * @ingroup Production_Types
     */
    public class VOProductionSlot : IProductionSlot, IWorkingPlaceData, IProduction
    {
        public bool Locked 
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "_id")]
        public MongoId Id 
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "building_instance_id")]
        public string BuildingInstanceId {
            get;
            set;
        }
        [JsonProperty(PropertyName = "product_conversion_id")]
        public MongoId ProductConversionId {
            get;
            set;
        }

        /// <summary>
        /// This is the number of runs in the batch; it multiplies the accelerate price, the needed
        /// inputs and the shown outputs.
        /// </summary>
        public int Quantity 
        {
            get;
            set;
        }

        /// <summary>
        /// The production window and the info panel treat null as not yet due.
        /// </summary>
        [JsonProperty(PropertyName = "completion_time")]
        public EpochTime CompletionTime {
            get;
            set;
        }

        [JsonProperty(PropertyName = "work_bonus")]
        public float WorkBonus {
            get;
            set;
        }

        [JsonProperty(PropertyName = "potion_ids")]
        public List<string> PotionIds {
            get;
            set;
        }

        public ProductionSlotType Type {
            get;
            set;
        }

        public VOPrice Price
        {
            get;
            set;

        }

        public bool Started
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "max_production")]
        public int MaxProduction 
        {
            get;
            set;
        }

        public bool Unlocked 
        {
            get;
            set;
        }

        public bool Planned 
        {
            get;
            set;
        }

        public string LockInfoText 
        {
            get;
            set;
        }

        public IProductConversion ProductConversion 
        {
            get;
            set;
        }

        public bool MayProduce
        {
            get
            {
                // A planned but unstarted slot still counts as producible; only Started or Locked
                // blocks it.
                return !Started && !Locked;
            }
        }

        public IPrice GetAcceleratePrice(IPrice basePrice)
        {
            return new VOPrice
            {
                Currency = basePrice.Currency,
                Amount = (uint)((long)basePrice.Amount * Quantity)
            };
        }

        public bool HasAllResources
        {
            get
            {
                // ProductConversion must be set. Each source needs its per-run quantity times the
                // slot quantity: 2 per run over 3 runs needs 6, so a stock of 5 returns false. A
                // conversion with no sources returns true.
                foreach (IProductConversionEntry source in ProductConversion.ProductSources)
                {
                    // The product manager is fetched from the global locator once for each source.
                    var count = ServiceLocator.Instance.GetService<IProductManager>().GetProductCount(source.Product.Id);
                    if (count < source.Quantity*Quantity)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public float DropBonus { get; set; }

        [JsonProperty(PropertyName = "working_option")]
        public int? WorkingOption { get; set; }
    }
}
