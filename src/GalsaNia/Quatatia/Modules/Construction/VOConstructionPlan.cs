/*
 * JSON-bound construction plan template that also serves as a working-place, unlockable and
 * accelerateable template. It adds build data such as evolution level, construction time,
 * category, skills and resources. MaxCount derives the build limit from MaxCounts and the player's
 * current evolution level, which it reads through the service locator. The Resources setter links
 * each resource back to this plan, and GetIcon loads a plan's sprite by id with a default
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.ValueObjects;

using Newtonsoft.Json;

using UnityEngine;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Construction.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Construction
{
    [Serializable]
    [JsonObject]
    public class VOConstructionPlan : VOParkObjectTemplate, IConstructionPlan, IWorkingPlaceTemplate, IUnlockable, global::Alvario.IAccelerateable
    {
        public VOConstructionPlan()
        {
        }

        /// <summary>
        /// Exposes the inherited id as the plan's identity.
        /// </summary>
        public MongoId Id { get { return id; } }

        [JsonProperty("evolevel")]
        public int EvolutionLevel { get; set; }

        [JsonProperty("construction_time")]
        public int ConstructionTime { get; set; }

        [JsonProperty("completion_price")]
        public float CompletionPrice { get; private set; }

        /// <summary>
        /// The getter always returns the plan's own id, and the setter discards values, so a plan's
        /// construction_plan_id cannot differ from its id.
        /// </summary>
        public override string construction_plan_id { get { return id; } set { } }

        [JsonProperty("durability_loss")]
        public float DurabilityLoss { get; set; }

        public ConstructionCategory Category { get; set; }

        [JsonProperty("skill_types")]
        public List<SkillType> ValidSkills { get; set; }

        [JsonProperty("activity_types")]
        public List<ActivityType> ActivityTypes { get; set; }

        [JsonProperty("experience_gain")]
        public float ExperienceGain { get; set; }

        [JsonProperty("life_phases")]
        public List<uint> ValidLifePhases { get; set; }

        [JsonProperty("max_counts")]
        public List<ConstructionMaxCount> MaxCounts { get; set; }

        [JsonProperty("needed_food")]
        public int NeededFood { get; set; }

        [JsonProperty("lock")]
        public LockType Lock { get; set; }

        public int MaxCount
        {
            get
            {
                // -1 when MaxCounts is absent; an empty list yields 0.
                if (null == MaxCounts) return -1;

                // Reads the live evolution level on each access, so the result changes as the
                // player advances.
                int currentEvoLevel = ServiceLocator.Instance.GetService<IEvoLevelProvider>().EvoLevel.Level;

                int maxCount = 0;

                // Sums every entry unlocked at or below the current level. For example, entries
                // (1, 2), (3, 1) and (5, 4) at level 3 give 3.
                foreach (var entry in MaxCounts)
                {
                    if (entry.EvoLevel <= currentEvoLevel)
                    {
                        maxCount += entry.Count;
                    }
                }
                return maxCount;
            }
        }

        private IEnumerable<VOConstructionPlanResource> _resources;
        public IEnumerable<VOConstructionPlanResource> Resources
        {
            get { return _resources; }
            set
            {
                _resources = value;
                // Each resource gets this plan as its ConstructionPlan; a null value only clears
                // the field.
                if (_resources != null)
                    _resources.ToList().ForEach(r => r.ConstructionPlan = this);
            }
        }

        /// <summary>
        /// Loads from Resources under the constructions icons folder, using the plan id as the file
        /// name.
        /// </summary>
        public static Sprite GetIcon(string constructionPlanId, bool useDefault = true)
        {
            var sprite = UnityEngine.Resources.Load<Sprite>("Sprites/Icons/constructions/" + constructionPlanId);
            // With useDefault false, a missing sprite returns null without logging a warning.
            if (sprite == null && useDefault)
            {
                GalsaNia.Core.Utils.Logger.Log("no sprite found for constructionPlan: " + constructionPlanId, LogLevel.Warning);
                sprite = UnityEngine.Resources.Load<Sprite>("Sprites/Icons/build_icon");
            }
            return sprite;
        }
    }
}
