/*
 * Turns an animal's loot into a job for one worker. It reports what can be looted, which
 * activities qualify an employee, how long the work takes, how much durability it costs and how
 * much experience it gives, and it drives the pins shown over the animal. All state lives in the
 * shared animal data (Loot, CurrentJob, CompletionTime, WorkingOption, DropBonus), while the
 * template's loot info supplies durations, amounts and required activities. UpdateWorkTime starts
 * or stops the job, and UpdateSimulation shows a finish pin once time runs out or a missing-worker
 * pin while loot waits with no job. Committing the finish pin collects the loot only if the
 * warehouse has room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;
using Alvario;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    public class LootProvider : IGameEntityModule, IJobProvider, ISimulationListener, ITimeProvider, IPinActionHandler, IDisposable, IWorkingPlace
    {
        private AnimalDataProvider _animal;
        private TimeStateProvider _timeText;

        /// <summary>
        /// Kept as one instance so that HidePin removes the same config that ShowPin added.
        /// </summary>
        private readonly PinConfig _pinConfigMissingWorker = new PinConfig("missing_worker_icon",
            PinBaseType.NotificationMissingWorker, float.PositiveInfinity) {OffsetY = 90};

        private IMessageBus             _messageBus;
        private IProductManager _productManager;

        public LootProvider(AnimalDataProvider animal, IMessageBus bus, IProductManager productManager)
        {
            _animal         = animal;
            _messageBus     = bus;
            _productManager = productManager;
            // Each new provider resets the animal's drop multiplier, which GetLootAmount scales
            // amounts by.
            _animal.Data.DropBonus = 1.0f;
        }

        public GameEntity Owner { get; set; }
        public IEnumerable<string> Loot { get {
            return _animal.Data.Loot;
        }}

        public bool MayLoot(string loot, IEnumerable<ActivityType> activities)
        {
            // Throws NullReferenceException if loot has no entry in the template's loot list,
            // because the lookup then returns null.
            return _animal.Template.LootInfo.GetRequiredActivitiesForLoot(loot).IsMet(activities);
        }

        public int GetLootAmount(string loot)
        {
            // Template amount times DropBonus, rounded by Mathf.RoundToInt, which sends halves to
            // the even neighbour: amount 5 with bonus 1.5 gives 7.5, which rounds to 8. An id
            // missing from the template loot list throws NullReferenceException.
            return Mathf.RoundToInt (_animal.Template.LootInfo.Loot.Find (e => e.product_id == loot).amount * _animal.Data.DropBonus);
        }

        public void ClearLoot()
        {
            // A null list is the no-loot state that HasJob, UpdateSimulation and
            // AnimalDataProvider.CheckState test for.
            _animal.Data.Loot = null;
        }

        public bool IsWorkerWalking { get; set;}

        #region IWorkingPlace
        public IWorkingPlaceTemplate WorkingPlaceTemplate { get { return _animal.Template.LootInfo; } }
        public IWorkingPlaceData WorkingPlaceData { get { return _animal.Data; } }
        public WorkingPlaceType WorkingPlaceType { get { return WorkingPlaceType.ANIMAL_LOOT; } }
        public string WorkingPlaceId { get { return _animal.Id; } }
        public string WorkingPlaceName { get { return _animal.Template.id; } }

        /// <summary>
        /// A positive bonus marks loot as the animal's current job, which makes CompletionTime
        /// visible; a bonus of zero or less clears the job.
        /// </summary>
        public void UpdateWorkTime(float workBonus) {
            WorkingPlace.UpdateWorkTime(this, workBonus, _animal.Template.LootInfo.LootDuration);

            if (workBonus > 0) {
                _animal.Data.CurrentJob = AnimalJob.Loot;
            } else {
                _animal.Data.CurrentJob = AnimalJob.None;
            }
        }



        /// <summary>
        /// Reports the animal's completion time only while loot is its current job, and null
        /// otherwise.
        /// </summary>
        public EpochTime CompletionTime {
            get {
                return _animal.Data.CurrentJob == AnimalJob.Loot ? _animal.Data.CompletionTime : null;
            }
        }

        public int MaxWorkers { get { return 1; } }

        /// <summary>
        /// Scales the template's loss by the work time normalised against the loot duration and by
        /// the working option's factor.
        /// </summary>
        public float GetDurabilityLoss(float workTimeSeconds)
        {
            var normalizedTime = WorkingPlace.GetNormalizedWorkTime(_animal.Template.LootInfo.LootDuration, workTimeSeconds, _animal.Data.WorkingOption);
            return _animal.Template.LootInfo.DurabilityLoss * normalizedTime * _animal.Data.WorkingOption.GetFactor();
        }

        public float GetDurabilityLossUnits()
        {
            return _animal.Template.LootInfo.DurabilityLoss;
        }

        /// <summary>
        /// Same scaling as GetDurabilityLoss, applied to the template's experience gain.
        /// </summary>
        public float GetExperienceGain(float workTimeSeconds)
        {
            var normalizedTime = WorkingPlace.GetNormalizedWorkTime(_animal.Template.LootInfo.LootDuration, workTimeSeconds, _animal.Data.WorkingOption);
            return (_animal.Template.LootInfo.ExperienceGain) * normalizedTime * _animal.Data.WorkingOption.GetFactor();
        }

        public int GetNeededFood()
        {
            return WorkingPlaceTemplate != null? WorkingPlaceTemplate.NeededFood : 0;
        }
        #endregion

        #region IAnimationStateProvider
        public void PlayStateEffect()
        {}

        public void ResetStateEffect()
        {}

        public void InitializeSlaveAnimationController(AutoAnimationController masterController)
        {}
        #endregion

        #region IJobProvider
        /// <summary>
        /// Uses the first loot icon, or a null icon when the loot list is empty.
        /// </summary>
        public ContextMenuButtonConfig GetJobButtonConfig() {
            return new ContextMenuButtonConfig {Icon = GetIcons().FirstOrDefault()};
        }

        public IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            return WorkingOption.CreateOptions(_animal.Template.LootInfo.LootDuration, 4);
        }

        public WorkingPlaceResultType ResultType { get { return WorkingPlaceResultType.Food; } }
        /// <summary>
        /// Null loot means there is no job. Otherwise the result is Accept as soon as one loot
        /// item's required activities are met by jobType, and MissingTool when none are met,
        /// including for an empty loot list.
        /// </summary>
        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            if (_animal.Data.Loot == null) {
                return HasJobResultType.None;
            }
            foreach (var loot in _animal.Data.Loot) {
                if (MayLoot(loot, jobType)) {
                    return HasJobResultType.Accept;
                }
            }
            return HasJobResultType.MissingTool;
        }

        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            return false;
        }

        public void AdvanceSimulation (ParkState state){
        }

        private void ClearTimeText() {
            if (_timeText != null) {
                _timeText.End();
                _timeText = null;
            }
        }


        /// <summary>
        /// While looting with loot pending, the finish pin follows whether time has run out.
        /// Separately, the missing-worker pin is shown only when no timer is set, loot exists and
        /// no worker is walking there; it is hidden in every other case.
        /// </summary>
        public void UpdateSimulation() {
            if (_animal.Data.CurrentJob == AnimalJob.Loot) {
                if (_animal.Data.CompletionTime != null && _animal.Data.Loot != null) {
                    if (_animal.Data.CompletionTime.GetRemainingSeconds() <= 0) {
                        Owner.GetModule<PinModule>().ShowPin(PinTemplate.PIN_FINISH);
                    } else {
                        Owner.GetModule<PinModule>().HidePin(PinTemplate.PIN_FINISH);
                    }

                    if (_timeText != null && CompletionTime.GetRemainingSeconds() < 0) {
                        ClearTimeText();
                    }
                }
            }

            if (_animal.Data.CompletionTime == null && _animal.Data.Loot != null && !IsWorkerWalking) {
                Owner.GetModule<PinModule>().ShowPin(_pinConfigMissingWorker);
            } else {
                Owner.GetModule<PinModule>().HidePin(_pinConfigMissingWorker);
            }
        }

        /// <summary>
        /// Finishing hides the finish pin first. It runs the collect command only if the warehouse
        /// fits the drop; otherwise it shows the no-space message instead.
        /// </summary>
        public void CommitPinAction(PinConfig pinConfig) {
            if (pinConfig.PinType == PinTemplate.PIN_FINISH.PinType) {
                Owner.GetModule<PinModule>().HidePin(PinTemplate.PIN_FINISH);

                if (HasWarehouseSpaceForCurrentDrop()) {
                    var cmd = new CollectLootCommand(this);

                    cmd.Execute();
                } else {
                    _productManager.ShowNoSpaceLeftMessage();
                }
            } else if (pinConfig.PinType == PinTemplate.NOTIFICATION_WORKER_MISSING.PinType) {
                _messageBus.Publish(new MissingWorkerMessage(this));
            }
        }

        /// <summary>
        /// Sizes the drop from the first assigned employee, counting only loot that employee may
        /// take, each as CeilToInt(amount * option factor): 7 units with factor 1.5 become 11. With
        /// no assigned employee an empty list is passed. First throws if no assignment module is
        /// bound to this provider.
        /// </summary>
        private bool HasWarehouseSpaceForCurrentDrop() {
            var assignmentWorker = Owner.GetModules<WorkingPlaceAssignmentModule>().First(e => e.WorkingPlace == this);
            var employee = assignmentWorker == null || assignmentWorker.CurrentAssignedEmployees == null ||
                           !assignmentWorker.CurrentAssignedEmployees.Any()
                ? null
                : assignmentWorker.CurrentAssignedEmployees.First();
            var productCounts = new List<ProductCount>();
            foreach (var loot in Loot) {
                if (employee != null && MayLoot (loot, employee.Data.GetActivityTypes())) {
                    productCounts.Add (new ProductCount {
                        Product = _productManager.GetTemplate (loot),
                        Count = Mathf.CeilToInt (GetLootAmount (loot) * WorkingPlaceData.WorkingOption.GetFactor ())
                    });
                }
            }

            return _productManager.HasWarehouseSpace(productCounts);
        }

        #endregion

        #region IWorkingPlaceModule


        public PathNetwork.PathGroups AllowedPathGroups 
        {
            get {
                return PathNetwork.PathGroups.UnassignedDudes | PathNetwork.PathGroups.Enclosure | PathNetwork.PathGroups.EnclosureEntrance;
            }
        }


        #endregion

        /// <summary>
        /// With an employee, keeps only the loot that employee's activities allow; without one,
        /// keeps all loot. Each id becomes a path of the form Products/icon_&lt;id&gt;, in loot
        /// order.
        /// </summary>
        public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null) {
            var iconList = new List<string>();
            var tmpLootList = new List<string>();

            foreach (var id in Loot) {
                if (employee != null) {
                    if (MayLoot(id, employee.Data.GetActivityTypes())) {
                        tmpLootList.Add(id);
                    }
                }
                else {
                    tmpLootList.Add(id);
                }
            }

            foreach (var id in tmpLootList) {
                iconList.Add(string.Format("Products/icon_{0}", id));
            }
            return iconList;
        }

        /// <summary>
        /// Ends any running time text so it does not outlive the provider.
        /// </summary>
        public void Dispose()
        {
            ClearTimeText();
        }
    }
}
