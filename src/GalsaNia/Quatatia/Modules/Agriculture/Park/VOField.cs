/*
 * JSON-mapped data for fields. VOFieldTemplate holds the seed amount a planting needs, the worker
 * limit and lazily cached localized texts. VOField is one field's saved state and the
 * IWorkingPlaceData that FieldDataProvider reads as Data.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System;
namespace GalsaNia.Quatatia.Modules.Agriculture.Park
{
    [Serializable]
    public class VOFieldTemplate : VOParkObjectTemplate
    {
        private string _translation;

        private string _descriptionTranslation;

        /// <summary>
        /// Seeds used per planting; it also multiplies every harvest amount.
        /// </summary>
        [JsonProperty("needed_seed_amount")]
        public int NeededSeedAmount
        {
            get;
            set;
        }

        [JsonProperty("max_workers")]
        public int MaxWorkers
        {
            get;
            set;
        }

        public string Translation
        {
            get
            {
                // Looked up on first access and cached; the key is "field_" + id + "_name". A null
                // result is looked up again next time.
                if (_translation == null)
                {
                    _translation = Loca.Get("field_"+(string)id+"_name");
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
                    _descriptionTranslation = Loca.Get("field_"+(string)id+"_description");
                }

                return _descriptionTranslation;
            }
        }
    }
    public class VOField : VOParkObject, IWorkingPlaceData
    {
        public MongoId field_id { get; set; }

        /// <summary>
        /// The template id is field_id converted to a string.
        /// </summary>
        public override string TemplateId { get { return field_id; } }

        /// <summary>
        /// Product id of the planted seed; null or empty means the field is empty.
        /// </summary>
        [JsonProperty("current_seed")]
        public string CurrentSeed { get; set; }

        /// <summary>
        /// Null while a seed waits for its worker; once set, it is compared to the current time for
        /// growth and finish.
        /// </summary>
        [JsonProperty("completion_time")]
        public EpochTime CompletionTime { get; set; }

        [JsonProperty("work_bonus")]
        public float WorkBonus { get; set; }

        [JsonProperty("working_option")]
        public int? WorkingOption { get; set; }

        /// <summary>
        /// Unlike its neighbours it has no JsonProperty attribute; FieldDataProvider sets it to 1
        /// on construction.
        /// </summary>
        public float DropBonus { get; set; }
    }
}
