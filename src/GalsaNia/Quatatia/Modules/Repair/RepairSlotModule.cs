/*
 * Exposes one repair slot as a working place and job provider, so an employee can be assigned to
 * carry out the slot's repairings. Values that the employee system asks for, such as experience
 * gain, needed food, work duration and icons, are derived from the slot's repairings and equipment
 * slots. HasJob offers work only when the slot has repairings and has been started, and MaxWorkers
 * allows a single worker. RepairEntityModule reads the public IsWorkerWalking flag to decide
 * whether to show its worker-missing pin.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Repair.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Repair
{
    using Core.Game.Entities;
    using Core.Messages;

    public class RepairSlotModule : IGameEntityModule, IWorkingPlace, IJobProvider
    {
        private VORepairSlot _slot;

        public RepairSlotModule(VORepairSlot slot)
        {
            _slot = slot;
        }

        public PathNetwork.PathGroups AllowedPathGroups
        {
            // A bitmask of the path groups a worker may use to reach the slot: enclosure,
            // enclosure entrance and unassigned.
            get { return PathNetwork.PathGroups.Enclosure | PathNetwork.PathGroups.EnclosureEntrance | PathNetwork.PathGroups.UnassignedDudes; }
        }

        public bool IsWorkerWalking { get; set; }
        public int MaxWorkers { get { return 1; } }
        public GameEntity Owner { get; set; }
        public WorkingPlaceResultType ResultType { get { return WorkingPlaceResultType.None; } }
        public IWorkingPlaceData WorkingPlaceData
        {
            get { return _slot; }
        }
        public string WorkingPlaceId { get { return _slot.Id; } }
        public string WorkingPlaceName { get { return "repair"; } }
        public IWorkingPlaceTemplate WorkingPlaceTemplate
        {
            // The first repairing, or null when the slot holds none.
            get { return _slot.Repairings.FirstOrDefault(); }
        }
        public WorkingPlaceType WorkingPlaceType
        {
            get { return WorkingPlaceType.REPAIR_SLOT; }
        }

        /// <summary>
        /// Repair work causes no durability loss.
        /// </summary>
        public float GetDurabilityLoss(float workTimeSeconds)
        {
            return 0;
        }

        public float GetDurabilityLossUnits()
        {
            return 0;
        }

        public float GetExperienceGain(float workTimeSeconds)
        {
            // Experience per second is the average of each repairing's gain, weighted by its
            // duration: 2/s over 100 s and 4/s over 300 s give (200 + 1200) / 400 = 3.5/s, so 10 s
            // of work yields 35.
            float cumulatedExperienceGainPerSecond = 0;
            float totalDuration = 0;
            foreach (var repairing in _slot.Repairings)
            {
                cumulatedExperienceGainPerSecond += repairing.ExperienceGain * repairing.Duration;
                totalDuration += repairing.Duration;
            }
            float experienceGainPerSecond = cumulatedExperienceGainPerSecond / totalDuration;
            return experienceGainPerSecond*workTimeSeconds;
        }

        public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            var iconNames = new List<string>();
            // Equipment slots without equipment add no icon, so the list may be shorter than the
            // slot count or empty.
            foreach (var slot in _slot.EquipmentSlots)
            {
                if (slot.Equipment != null)
                {
                    iconNames.Add(slot.Equipment.Template.ProductTemplate.Skin);
                }
            }
            return iconNames;
        }

        public ContextMenuButtonConfig GetJobButtonConfig()
        {
            // For three repairings the label reads "3x"; the icon is the first equipment skin, or
            // null when no equipment is set.
            return new ContextMenuButtonConfig()
                   {
                       Icon = GetIcons().FirstOrDefault(),
                       Label = _slot.Repairings.Count()+"x"
                   };
        }

        public int GetNeededFood()
        {
            int neededFood = 0;
            // The food needed is the sum of every repairing's NeededFood.
            foreach (var repairing in _slot.Repairings)
            {
                neededFood += repairing.NeededFood;
            }
            return neededFood;
        }

        public IEnumerable<IWorkingOption> GetWorkingOptions() { return null; }

        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            // The order matters: a slot without repairings reports not planned before the started
            // flag is checked.
            if (_slot.Repairings == null || _slot.Repairings.Count() == 0)
            {
                return ProductionHasJobType.ProductionNotPlanned;
            }

            if (!_slot.Started)
            {
                return ProductionHasJobType.ProductionNotStarted;
            }

            return HasJobResultType.Accept;
        }

        /// <summary>
        /// Links the master animation controller only when the owner has an AnimationModule that is
        /// marked as a slave controller.
        /// </summary>
        public void InitializeSlaveAnimationController(AutoAnimationController masterController)
        {
            // only a slave if it has an AnimationController
            if (Owner.HasModule<AnimationModule>())
            {
                var animationModule = Owner.GetModule<AnimationModule>();

                // is slave animation controller
                if (animationModule.IsSlaveController)
                {
                    animationModule.SetMasterController(masterController);
                }
            }
        }

        public void PlayStateEffect()
        {
        }

        public void ResetStateEffect()
        {
        }
        
        public void UpdateWorkTime(float workBonus)
        {
            // The total work time passed on is the sum of every repairing's duration.
            WorkingPlace.UpdateWorkTime(this, workBonus, _slot.Repairings.Sum(r => r.Duration));
        }

        public bool VisualizeCause(HasJobResultType cause,GameEntity employee, IMessageBus bus)
        {
            // Returns true when this module handles the cause: not planned needs nothing shown,
            // and not started opens the repair in-game info; any other cause returns false.
            if (cause == ProductionHasJobType.ProductionNotPlanned)
            {
                return true;
            }
            
            if (cause == ProductionHasJobType.ProductionNotStarted)
            {
                bus.Publish(new ShowIngameInfoMessage(this, typeof(RepairIngameInfo), Owner, true));
                return true;
            }
            
            return false;
        }
    }
}
