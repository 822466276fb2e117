/*
 * Entity module that makes an animal a hunting working place for one worker. It reports the
 * animal's hunt template, durability loss and experience gain to the employee and job systems. It
 * accepts a job only while the animal is alive and no worker is walking to it. Kill copies the
 * template's loot product ids into the animal's data and marks it dead. The completion time and
 * the working-place data are built fresh from the current time on each read.
 */
using GalsaNia.Animations;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using Alvario.Stonies.Helper;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    public class HuntingTarget : IGameEntityModule, IWorkingPlace, IJobProvider, IMayNotUseEnergyModule
    {
        private AnimalDataProvider _animal;
        private IEquipmentManager _equipManager;
        private PinModule _pinModule;

        public HuntingTarget(AnimalDataProvider animal)
        {
            _animal = animal;
            _equipManager = ServiceLocator.Instance.GetService<IEquipmentManager>();
        }

        public GameEntity Owner { get; set; }

        /// <summary>
        /// Replaces, not merges, the animal's loot list: one id for each VOLoot in template order,
        /// duplicates kept.
        /// </summary>
        public void Kill()
        {
            List<string> lootNames = new List<string>();
            foreach (VOLoot loot in _animal.Template.LootInfo.Loot)
            {
                lootNames.Add(loot.product_id);
            }
            _animal.Data.Loot = lootNames;
            _animal.Alive = false;
        }
        /// <summary>
        /// Set from outside. While it is true, HasJob answers TooManyWorkers.
        /// </summary>
        public bool IsWorkerWalking { get; set; }

        public IWorkingPlaceTemplate WorkingPlaceTemplate
        {
            get
            {
                return _animal.Template.HuntInfo;
            }
        }

        /// <summary>
        /// Returns a new object on each read, so changes made to it are not kept.
        /// </summary>
        public IWorkingPlaceData WorkingPlaceData
        {
            get
            {
                return new WorkingPlaceData
                {
                    CompletionTime = CompletionTime,
                    WorkBonus = 1.0f
                };
            }
        }

        public WorkingPlaceType WorkingPlaceType
        {
            get
            {
                return WorkingPlaceType.ANIMAL_HUNT;
            }
        }

        public PathGroups AllowedPathGroups
        {
            get
            {
                return PathGroups.UnassignedDudes | PathGroups.Enclosure | PathGroups.EnclosureEntrance;
            }
        }

        public string WorkingPlaceId
        {
            get
            {
                return _animal.Id;
            }
        }

        public string WorkingPlaceName
        {
            get
            {
                return _animal.Template.id;
            }
        }

        public void UpdateWorkTime(float workBonus)
        {
        }

        /// <summary>
        /// Always the current time; no time is stored.
        /// </summary>
        public EpochTime CompletionTime
        {
            get
            {
                return EpochTime.NOW();
            }
        }

        public int MaxWorkers
        {
            get
            {
                return 1;
            }
        }

        public float WorkBonus
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// A fixed loss per hunt from the animal's HuntInfo; workTimeSeconds is not used.
        /// </summary>
        public float GetDurabilityLoss(float workTimeSeconds)
        {
            return _animal.HuntInfo.DurabilityLoss;
        }

        public float GetDurabilityLossUnits()
        {
            return _animal.HuntInfo.DurabilityLoss;
        }

        public float GetExperienceGain(float workTimeSeconds)
        {
            return _animal.Template.HuntInfo.ExperienceGain;
        }

        /// <summary>
        /// Returns 0 when the animal has no hunt template.
        /// </summary>
        public int GetNeededFood()
        {
            return WorkingPlaceTemplate != null ? WorkingPlaceTemplate.NeededFood : 0;
        }

        public void PlayStateEffect()
        {
        }

        public void ResetStateEffect()
        {
        }

        public void InitializeSlaveAnimationController(AutoAnimationController masterController)
        {
        }

        public ContextMenuButtonConfig GetJobButtonConfig()
        {
            // GetIcons always returns one entry, so the icon is "icon_hunting".
            return new ContextMenuButtonConfig() { Icon = GetIcons().FirstOrDefault() };
        }

        public IEnumerable<GalsaNia.Quatatia.Modules.Employees.WorkingOptions.IWorkingOption> GetWorkingOptions()
        {
            // Returns null rather than an empty sequence, so callers must check for null.
            return null;
        }

        public WorkingPlaceResultType ResultType
        {
            get
            {
                return WorkingPlaceResultType.Food;
            }
        }

        /// <summary>
        /// A dead animal gives None before the walking check. The requested activity types are not
        /// looked at.
        /// </summary>
        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            if (_animal.Alive == false)
            {
                return HasJobResultType.None;
            }
            if (IsWorkerWalking)
            {
                return HasJobResultType.TooManyWorkers;
            }
            return HasJobResultType.Accept;
        }

        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            return false;
        }

        public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            return new[] { "icon_hunting" };
        }

        public bool HasFeedback
        {
            get
            {
                return _animal.Alive;
            }
        }

        /// <summary>
        /// Publishes a localized scrolling message at the owner's centre cell, and does nothing for
        /// a dead animal.
        /// </summary>
        public void ShowNegativeEnergyUseFeedback()
        {
            if (_animal.Alive == false) { return; }
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                new ShowScrollingMessageMessage(
                    this,
                    Services.Loca.Get("may_not_hunt_animal_with_energy"),
                    Color.white,
                    Owner.Spatial.CenterCell
                ));
        }
    }
}
