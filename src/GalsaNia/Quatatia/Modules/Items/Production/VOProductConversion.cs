/*
 * Holds one production recipe as read by Newtonsoft Json: its building, its input and output
 * entries, timing, requirements and worker rules. Setting Sources or Results points every entry
 * back at this conversion before storing it, so code holding only an entry can reach its recipe.
 * The typed list properties return new lists built from the stored sequences, while ProductSources
 * and ProductResults return the stored sequences themselves.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using Alvario;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    /**
     * @ingroup Production_Types
     * ViewObject for ProductConversion.
     */
    public class VOProductConversion : IProductConversion, IWorkingPlaceTemplate, IAccelerateable
    {
        public const string ICON_NO_PRODUCTION_PLANED = "icon_missing_production";

        /// <summary>
        /// Both fields stay null until their setters run, and the matching getters then return
        /// null.
        /// </summary>
        private IEnumerable<IProductConversionEntry> _sources;
        private IEnumerable<IProductConversionEntry> _results;

        [JsonProperty(PropertyName = "_id")]
        public MongoId Id
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "building_id")]
        public string BuildingId
        {
            get;
            set;
        }

        /// <summary>
        /// With no attribute, the serializer maps this by property name. The selection list uses it
        /// to order conversions within each Evolevel.
        /// </summary>
        public int Duration
        {
            get;
            set;
        }

        /// <summary>
        /// Newtonsoft uses a non-public setter when the property carries JsonProperty, so this
        /// value can only come from the data.
        /// </summary>
        [JsonProperty(PropertyName = "product_id")]
        public string ProductId {  get; private set;}

        /**
       * Full set of usable @em Tools.
       */
        [JsonProperty(PropertyName = "activity_types")]
        public List<ActivityType> ActivityTypes
        {
            get;
            set;
        }

        /**
         * Skills that are valid when working on this conversion.
         */ 
        [JsonProperty(PropertyName = "skill_types")]
        public List<SkillType> ValidSkills
        {
            get;
            set;
        }

        /**
         * @em LifePhase of the @em Employee which is valid for this conversion.
         */
        [JsonProperty(PropertyName = "life_phases")]
        public List<uint> ValidLifePhases
        {
            get;
            set;
        }

        /**
         * Means the Tools loses this durability amount on every use.
         */
        [JsonProperty(PropertyName = "durability_loss")]
        public float DurabilityLoss
        {
            get;
            set;
        }

        /**
         * Each time this converter is used the used Employees' experience is increased by this amount.
         */
        [JsonProperty(PropertyName = "experience_gain")]
        public float ExperienceGain
        {
            get;
            set;
        }

        
        /**
         * Upgrade stage the building needs to activate this conversion.
         */
        [JsonProperty(PropertyName = "upgrade_stage")]
        public int UpgradeStage
        {
            // The selection list compares this with the building's current stage using >= and
            // shows it to players one higher.
            get;
            set;
        }

        /** @copydoc Modules::Items::Production::IProductConversion::Evolevel */
        public int Evolevel { get; set; }

        /// <summary>
        /// This is the food for a single run; the ingame info multiplies it by the slot quantity.
        /// </summary>
        [JsonProperty(PropertyName = "needed_food")]
        public int NeededFood
        {
            get;
            set;
        }

        /// <summary>
        /// A non-null id moves the conversion to the front of the selection list.
        /// </summary>
        [JsonProperty(PropertyName = "time_challenge_id")]
        public string TimeChallengeId { get; set; }

        public List<VOProductConversionEntry> Sources
        {
            get
            {
                // ToList builds a new list on each read, so adding to or removing from the
                // returned list leaves the stored entries unchanged.
                return _sources != null ? _sources.Cast<VOProductConversionEntry>().ToList() : null;
            }
            set
            {
                // The value must not be null, because it is enumerated here before being stored.
                foreach(VOProductConversionEntry conversionEntry in value)
                {
                    conversionEntry.ProductConversion = this;
                }
                _sources = value.Cast<IProductConversionEntry>();
            }
        }

        public List<VOProductConversionEntry> Results
        {
            get
            {
                return _results != null ? _results.Cast<VOProductConversionEntry>().ToList() : null;
            }
            set
            {
                foreach (VOProductConversionEntry conversionEntry in value)
                {
                    conversionEntry.ProductConversion = this;
                }
                _results = value.Cast<IProductConversionEntry>();
            }
        }

        /// <summary>
        /// Returns the stored sequence without copying; it is null until Sources is set.
        /// </summary>
        public IEnumerable<IProductConversionEntry> ProductSources
        {
            get
            {
                return _sources;
            }
        }

        public IEnumerable<IProductConversionEntry> ProductResults
        {
            get
            {
                return _results;
            }
        }

        /**
         * The prize to buy the result products of this conversion directly.
         */
        [JsonProperty(PropertyName = "completion_price")]
        public float CompletionPrice { get; private set; }

        /// <summary>
        /// The selection list skips conversions with this flag set.
        /// </summary>
        public bool InActive { get; set; }
    }
}
