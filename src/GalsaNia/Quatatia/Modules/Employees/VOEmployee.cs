/*
 * Holds one employee's stored state as Newtonsoft.Json reads and writes it, next to runtime state
 * that is never serialized: the skill bonus, the assigned working place and the name object. Five
 * private colour properties map the flat JSON colour keys onto one VOColorScheme, which is created
 * on the first colour set. Skills add and remove bonuses while they are active, and GetWorkBonus
 * adds the running total to 1. The inventory's equipped slots drive both the activity list and the
 * body parts shown; the body part definitions come from the employee manager through the service
 * locator.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// An employee as stored in the park. The colours arrive as flat RGB arrays (hairColor,
    /// skinColor ...), the same keys createEmployee sends, and are kept together in Colors.
    /// </summary>
    public class VOEmployee : IEmployee
    {
        private VOEmployeeInventory _inventory;
        /// <summary>
        /// Running sum of the bonuses that active skills add. It is a private field without a
        /// JsonProperty, so it is not serialized: it starts at 0 after loading and is built up only
        /// through AddSkillBonus.
        /// </summary>
        private float _skillBonus;

        /// <summary>
        /// Json.NET builds the object with this constructor and then sets the properties it finds,
        /// so keys missing from the data keep these defaults. A BonusFactor of 1 leaves experience
        /// gains unchanged.
        /// </summary>
        public VOEmployee()
        {
            workingPlaceType = WorkingPlaceType.NONE;
            Experience = new VOExperience { BonusFactor = 1f };
            skills = new List<ISkill>();
            Parents = new List<MongoId>();
            Parts = new List<string>();
        }

        [JsonProperty("_id")]
        public MongoId id { get; set; }

        [JsonIgnore]
        public string Id
        {
            get { return id == null ? null : id.Value; }
            // A null string clears the id; any other string is wrapped in a new MongoId.
            set { id = value == null ? null : new MongoId(value); }
        }

        [JsonProperty("gender")]
        public Gender Gender { get; set; }

        [JsonIgnore]
        public IEmployeeName Name { get; set; }

        [JsonProperty("name")]
        public string EmployeeNameId { get; set; }

        [JsonProperty("working_place_id")]
        public string WorkingPlaceId { get; set; }

        [JsonProperty("assigned_time")]
        public EpochTime AssignedTime { get; set; }

        [JsonProperty("working_place_type")]
        public WorkingPlaceType workingPlaceType { get; set; }

        [JsonIgnore]
        public IWorkingPlace AssignedWorkingPlace { get; set; }

        /// <summary>
        /// Setting the inventory links it back to this employee.
        /// </summary>
        [JsonProperty("inventory")]
        public VOEmployeeInventory Inventory
        {
            get { return _inventory; }
            set
            {
                _inventory = value;
                if (_inventory != null)
                {
                    _inventory.Employee = this;
                }
            }
        }

        IEmployeeInventory IEmployee.Inventory
        {
            get { return _inventory; }
        }

        [JsonIgnore]
        public VOColorScheme Colors { get; set; }

        /// <summary>
        /// Json.NET reads and writes this private property because of the attribute. The getter
        /// gives null while no scheme exists. The setter creates the scheme even when the incoming
        /// value is null, and the four other colour properties do the same.
        /// </summary>
        [JsonProperty("hairColor")]
        private List<float> HairColor
        {
            get { return Colors != null ? Colors.HairRGB : null; }
            set { GetOrCreateColors().HairRGB = value; }
        }

        [JsonProperty("skinColor")]
        private List<float> SkinColor
        {
            get { return Colors != null ? Colors.SkinRGB : null; }
            set { GetOrCreateColors().SkinRGB = value; }
        }

        [JsonProperty("clothColor")]
        private List<float> ClothColor
        {
            get { return Colors != null ? Colors.ClothRGB : null; }
            set { GetOrCreateColors().ClothRGB = value; }
        }

        [JsonProperty("shoeColor")]
        private List<float> ShoeColor
        {
            get { return Colors != null ? Colors.ShoeRGB : null; }
            set { GetOrCreateColors().ShoeRGB = value; }
        }

        [JsonProperty("accessoryColor")]
        private List<float> AccessoryColor
        {
            get { return Colors != null ? Colors.AccessoryRGB : null; }
            set { GetOrCreateColors().AccessoryRGB = value; }
        }

        [JsonProperty("experience")]
        public VOExperience Experience { get; set; }

        [JsonProperty("parts")]
        public List<string> Parts { get; set; }

        [JsonProperty("living_place_id")]
        public MongoId LivingPlaceId { get; set; }

        [JsonProperty("worker_type")]
        public WorkerType WorkerType { get; set; }

        [JsonProperty("parents")]
        public List<MongoId> Parents { get; set; }

        [JsonProperty("age")]
        public ulong Age { get; set; }

        [JsonProperty("lifePhase")]
        public uint LifePhase { get; set; }

        [JsonProperty("life_span")]
        public ulong LifeSpan { get; set; }

        [JsonProperty("skills")]
        public List<ISkill> skills { get; set; }

        [JsonIgnore]
        public IEnumerable<ISkill> Skills
        {
            get { return skills; }
        }

        /// <summary>
        /// An employee counts as working while it holds a working place id; assigning sets it and
        /// unassigning clears it.
        /// </summary>
        [JsonIgnore]
        public bool IsWorking
        {
            get { return !string.IsNullOrEmpty(WorkingPlaceId); }
        }

        /// <summary>
        /// Only adults look for a partner; children, teens and elders do not.
        /// </summary>
        [JsonIgnore]
        public bool NeedsPartnerAgeReached
        {
            get { return LifePhase == Lifespan.LifePhase.ADULT; }
        }

        public void AddSkill(ISkill skill)
        {
            // The factory gives null for skill types without a skill class; those are skipped.
            if (skill == null)
            {
                return;
            }
            // The list can be null after loading when the data holds "skills": null, which
            // overwrites the list the constructor made.
            if (skills == null)
            {
                skills = new List<ISkill>();
            }
            skills.Add(skill);
        }

        /// <summary>
        /// A worker without skill bonus works at the normal speed of 1; each active work skill
        /// adds its bonus, e.g. 1.15 with a skill giving 0.15.
        /// </summary>
        public float GetWorkBonus()
        {
            return 1f + _skillBonus;
        }

        public void AddSkillBonus(float bonus)
        {
            _skillBonus += bonus;
        }

        public void RemoveSkillBonus(float bonus)
        {
            // Subtracts exactly the value passed, so the total only returns to its old value when
            // callers remove the same amount they added.
            _skillBonus -= bonus;
        }

        public void SetXPFactor(float newFactor)
        {
            // Without experience data the new factor is dropped, not stored for later.
            if (Experience != null)
            {
                Experience.BonusFactor = newFactor;
            }
        }

        public IEnumerable<IEquipment> GetEquipment()
        {
            // An employee with no inventory or no slot list simply has no equipment.
            if (_inventory == null || _inventory.Slots == null)
            {
                return Enumerable.Empty<IEquipment>();
            }
            // Empty slots are skipped. ToList copies the result, so later slot changes do not
            // alter the sequence already returned.
            return _inventory.Slots.Where(slot => slot.Equipment != null).Select(slot => (IEquipment)slot.Equipment).ToList();
        }

        /// <summary>
        /// The activities the employee can do with its equipment; worn-out equipment (durability 0
        /// or less) does not count.
        /// </summary>
        public IEnumerable<ActivityType> GetActivityTypes()
        {
            // Equipment without a template or activity list is skipped. Distinct lists an activity
            // once even when two tools both give it.
            return GetEquipment()
                .Where(equipment => equipment.Durability > 0 && equipment.Template != null && equipment.Template.ActivityTypes != null)
                .SelectMany(equipment => equipment.Template.ActivityTypes)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The body part variants to show: the employee's own parts, where each equipped piece of
        /// clothing replaces the part of the body part definition its variant belongs to.
        /// </summary>
        public IEnumerable<string> GetBodyParts()
        {
            // Works on a copy, so the stored Parts list is never changed.
            List<string> result = Parts != null ? new List<string>(Parts) : new List<string>();

            // Without a service locator or manager, definitions stay null. Clothing variants are
            // then still added, but no part is replaced.
            IEmployeeManager employeeManager = ServiceLocator.Instance != null ? ServiceLocator.Instance.GetService<IEmployeeManager>() : null;
            IEnumerable<BodyPartDefinition> definitions = employeeManager != null ? employeeManager.GetBodyPartDefinitions() : null;

            foreach (IEquipment equipment in GetEquipment())
            {
                if (equipment.Template == null || !equipment.Template.HasExtensionData<IClothingTemplate>())
                {
                    continue;
                }

                string variantId = equipment.Template.GetExtensionData<IClothingTemplate>().VariantId;
                if (string.IsNullOrEmpty(variantId))
                {
                    continue;
                }

                // Picks the first definition for the employee's gender that contains the variant.
                // For example, with Parts ["hair_a", "shirt_b"] and a worn variant "shirt_c" whose
                // definition holds shirt_b and shirt_c, shirt_b is removed and the result is
                // ["hair_a", "shirt_c"].
                BodyPartDefinition definition = definitions != null
                    ? definitions.FirstOrDefault(d => d.Gender == Gender && d.Variants.Any(v => v.Id == variantId))
                    : null;
                if (definition != null)
                {
                    // Removes every variant of that definition, including one added by an earlier
                    // clothing piece of the same definition, so the later piece wins.
                    result.RemoveAll(part => definition.Variants.Any(v => v.Id == part));
                }
                // The variant is added even when no definition matched, and then it stands next to
                // the existing parts.
                result.Add(variantId);
            }

            return result;
        }

        /// <summary>
        /// Shared by all five colour setters, so each colour read from JSON lands in the same
        /// scheme.
        /// </summary>
        private VOColorScheme GetOrCreateColors()
        {
            if (Colors == null)
            {
                Colors = new VOColorScheme();
            }
            return Colors;
        }
    }
}
