using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    /// <summary>
    /// Serialized animal state exchanged with the server; it also serves as working-place data for
    /// hunt, loot, tame and collect assignments.
    /// </summary>
    public class VOAnimal : VOParkObject, IWorkingPlaceData
    {
        /// <summary>
        /// Id of the animal template.
        /// </summary>
        public MongoId animal_id { get; set; }

        /// <summary>
        /// The template id is the Mongo animal_id cast to string.
        /// </summary>
        public override string TemplateId
        {
            get { return (string)animal_id; }
        }

        /// <summary>
        /// True when animal has been tamed.
        /// </summary>
        public bool Tamed { get; set; }

        /// <summary>
        /// True when animal is kept in an enclosure.
        /// </summary>
        [JsonProperty("in_enclosure")]
        public bool InEnclosure { get; set; }

        /// <summary>
        /// Current job.
        /// </summary>
        [JsonProperty("current_job")]
        public AnimalJob CurrentJob { get; set; }

        /// <summary>
        /// Decay of hunger
        /// </summary>
        [JsonProperty("hunger_decay")]
        public float HungerDecay
        {
            get;
            set;
        }

        /// <summary>
        /// Current hunger of the animal.
        /// </summary>
        [JsonProperty("hunger_value")]
        public float HungerValue
        {
            get;
            set;
        }

        #region Default_Implementation_Of_IWorkingPlaceData

        [JsonProperty("charge_decay")]
        public float ChargeDecay
        {
            get;
            set;
        }

        [JsonProperty("charge_value")]
        public float ChargeValue
        {
            get;
            set;
        }

        public bool Alive
        {
            get;
            set;
        }

        public List<string> Loot
        {
            get;
            set;
        }

        [JsonProperty("work_bonus")]
        public float WorkBonus
        {
            get;
            set;
        }

        /// <summary>
        /// Timer, for when animal is completed. 0 or null = done.
        /// </summary>
        [JsonProperty("completion_time")]
        public EpochTime CompletionTime
        {
            get;
            set;
        }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft maps it by its property name.
        /// </summary>
        public float DropBonus
        {
            get;
            set;
        }

        [JsonProperty("working_option")]
        public int? WorkingOption
        {
            get;
            set;
        }
        #endregion


        /// <summary>
        /// Runtime link to the containing enclosure, set by the factory or the enter-enclosure
        /// command; it is serialized too because it has no JsonIgnore.
        /// </summary>
        public EnclosureContainerModule Enclosure
        {
            get;
            set;
        }
    }
}
