/*
 * Runs an animal's collect cycle as a working place and keeps its state in the shared Animal.Data.
 * Once HungerValue falls to zero and no collect is scheduled or worker walking, a missing-worker
 * pin appears. Assigning work sets CompletionTime and CurrentJob, and a finish pin appears once
 * the remaining time reaches zero. Committing that pin checks warehouse space and runs
 * CollectAnimalProductsCommand, which refills hunger and clears CompletionTime, so the cycle
 * starts again. The other members answer the employee system's job queries by scaling template
 * values by the working option, and open the feed panel on click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    public class AnimalCollectModule : IGameEntityModule, IJobProvider, ISimulationListener, ITimeProvider, IDisposable, IPinActionHandler, IWorkingPlace, IEntityClickedModule
    {
        private readonly IMessageBus _messageBus;
        private readonly IProductManager _productManager;
        /// <summary>
        /// One finish-pin instance is reused for ShowPin, for HidePin and for the PinType check in
        /// CommitPinAction.
        /// </summary>
        private readonly PinConfig _finishPinConfig = new PinConfig("icon_finish_3", PinBaseType.Info, float.PositiveInfinity) { IconName = "icon_finish", SpawnPinsForAssignedEmployees = true };

        private TimeStateProvider _timeText;
        private bool _isWorkerWalking;

        public AnimalCollectModule(AnimalDataProvider animal, IMessageBus bus, IProductManager productManager)
        {
            Animal = animal;
            _messageBus = bus;
            _productManager = productManager;
            // Resets the drop multiplier on every construction, so drops start out scaled only by
            // the working option factor; for example, Quantity 3 with factor 2 gives 6.
            Animal.Data.DropBonus = 1f;
        }

        public AnimalDataProvider Animal { get; private set; }


        public DateTime LastSimUpdate { get; set; }

        public void Dispose()
        {
            ClearTimeText();
        }

        public GameEntity Owner { get; set; }

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Collecting needs all of these at once: the finish pin, hunger at or below zero, and
            // a completion time that has elapsed.
            if (pinConfig.PinType == _finishPinConfig.PinType && Animal.Data.HungerValue <= 0 && Animal.Data.CompletionTime != null && Animal.Data.CompletionTime.GetRemainingSeconds() <= 0)
            {
                // The pin is hidden before the space check, so with a full warehouse it disappears
                // and the message shows instead; the next UpdateSimulation shows the pin again
                // because the conditions still hold.
                Owner.GetModule<PinModule>().HidePin(_finishPinConfig);
                if (HasWarehouseSpaceForCurrentDrop())
                {
                    var cmd = new CollectAnimalProductsCommand(this);
                    cmd.Execute();
                }
                else
                {
                    _productManager.ShowNoSpaceLeftMessage();
                }
            }
            else if (pinConfig.PinType == PinTemplate.NOTIFICATION_WORKER_MISSING.PinType)
            {
                // Hands a tap on the missing-worker pin to message-bus subscribers; nothing else
                // is done here.
                _messageBus.Publish(new MissingWorkerMessage(this));
            }
        }

        public void AdvanceSimulation(GalsaNia.Quatatia.Park.Simulation.ParkState state)
        {
            // Only records the park's last simulation time; AnimalFeedIngameInfo measures its
            // countdown from this value.
            LastSimUpdate = state.LastSimUpdate;
        }

        public void UpdateSimulation()
        {
            // Finish-pin handling only runs while a collect is pending, meaning hunger is depleted
            // and CompletionTime is set. The pin shows once the time has run out and is hidden
            // while it is still counting.
            if (Animal.Data.HungerValue <= 0 && Animal.Data.CompletionTime != null && Owner.HasModule(typeof(PinModule)))
            {
                if (Animal.Data.CompletionTime.GetRemainingSeconds() <= 0)
                {
                    Owner.GetModule<PinModule>().ShowPin(_finishPinConfig);
                }
                else
                {
                    Owner.GetModule<PinModule>().HidePin(_finishPinConfig);
                }
                if (_timeText != null)
                {
                    if (CompletionTime.GetRemainingSeconds() < 0)
                    {
                        ClearTimeText();
                    }
                }
            }

            // Shows the missing-worker pin when hunger is depleted, no collect is scheduled and no
            // worker is on the way. Any other state hides it, so assigning work or setting
            // IsWorkerWalking clears it on the next update.
            if (Animal.Data.HungerValue <= 0 && Animal.Data.CompletionTime == null && !IsWorkerWalking)
            {
                Owner.GetModule<PinModule>().ShowPin(new PinConfig("missing_worker_icon", PinBaseType.NotificationMissingWorker, float.PositiveInfinity) { SpawnPinsForAssignedEmployees = true, OffsetY = 90 });
            }
            else
            {
                Owner.GetModule<PinModule>().HidePin(new PinConfig("missing_worker_icon", PinBaseType.NotificationMissingWorker, float.PositiveInfinity) { SpawnPinsForAssignedEmployees = true });
            }
        }

        public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            List<string> icons = new List<string>();
            // Adds one skin per collect result, in template order; GetJobButtonConfig uses the
            // first.
            foreach (var result in Animal.Template.CollectInfo.Results)
            {
                icons.Add(_productManager.GetTemplate(result.ProductId).Skin);
            }

            return icons;
        }

        private void ClearTimeText()
        {
            // Ending the timer and nulling the field together mean repeated calls, such as Dispose
            // after UpdateSimulation, end it only once.
            if (_timeText != null)
            {
                _timeText.End();
                _timeText = null;
            }
        }

        private bool HasWarehouseSpaceForCurrentDrop()
        {
            List<ProductCount> countList = new List<ProductCount>();
            foreach (var result in Animal.Template.CollectInfo.Results)
            {
                // Uses the same formula CollectAnimalProductsCommand uses for its amounts, so the
                // check matches what will be added. Mathf.RoundToInt rounds halves to even:
                // Quantity 5, DropBonus 1 and factor 0.5 give 2.5, which rounds to 2.
                countList.Add(new ProductCount { Product = _productManager.GetTemplate(result.ProductId), Count = Mathf.RoundToInt(result.Quantity * WorkingPlaceData.DropBonus * WorkingOption.GetFactor(WorkingPlaceData.WorkingOption)) });
            }

            return _productManager.HasWarehouseSpace(countList);
        }

        /// <summary>
        /// The setter also mirrors the value into Animal.WorkerOnTheWay, and UpdateSimulation reads
        /// it to decide the missing-worker pin.
        /// </summary>
        public bool IsWorkerWalking
        {
            get { return _isWorkerWalking; }
            set
            {
                _isWorkerWalking = value;
                Animal.WorkerOnTheWay = value;
            }
        }

        public IWorkingPlaceTemplate WorkingPlaceTemplate { get { return Animal.Template.CollectInfo; } }

        public IWorkingPlaceData WorkingPlaceData { get { return Animal.Data; } }

        public WorkingPlaceType WorkingPlaceType { get { return WorkingPlaceType.ANIMAL_COLLECT; } }

        public IEnumerable<Modules.Employees.Skills.SkillType> ValidSkills { get { return new List<Modules.Employees.Skills.SkillType>(); } }

        public Paths.PathNetwork.PathGroups AllowedPathGroups
        {
            get { return Paths.PathNetwork.PathGroups.UnassignedDudes | Paths.PathNetwork.PathGroups.Enclosure | Paths.PathNetwork.PathGroups.EnclosureEntrance; }
        }

        public string WorkingPlaceId { get { return Animal.Id; } }

        public string WorkingPlaceName { get { return Animal.Template.id; } }

        public void UpdateWorkTime(float workBonus)
        {
            // The shared working-place logic applies the bonus against the collect duration. The
            // CurrentJob set below decides whether CompletionTime is visible, so a bonus of zero
            // or less hides it.
            WorkingPlace.UpdateWorkTime(this, workBonus, Animal.Template.CollectInfo.Duration);
            if (workBonus <= 0f)
            {
                Animal.Data.CurrentJob = AnimalJob.None;
            }
            else
            {
                Animal.Data.CurrentJob = AnimalJob.Collect;
            }
        }

        public Helper.EpochTime CompletionTime
        {
            get
            {
                // Reports the data's completion time only while the job is Collect, so
                // EntityClicked and CollectIngameInfoModule see null after UpdateWorkTime with no
                // bonus.
                return Animal.Data.CurrentJob == AnimalJob.Collect ? Animal.Data.CompletionTime : null;
            }
        }

        public int MaxWorkers { get { return 1; } }

        public float WorkBonus { get { return Animal.Data.WorkBonus; } }

        public IEnumerable<ActivityType> RequiredActivities { get { return Animal.Template.CollectInfo.ActivityTypes; } }

        public float GetDurabilityLoss(float workTimeSeconds)
        {
            // Scales the template value by normalized work time and by the working option factor;
            // GetExperienceGain follows the same scheme.
            float normalizedWorkTime = WorkingPlace.GetNormalizedWorkTime(Animal.Template.CollectInfo.Duration, workTimeSeconds, Animal.Data.WorkingOption);
            return Animal.Template.CollectInfo.DurabilityLoss * normalizedWorkTime * WorkingOption.GetFactor(Animal.Data.WorkingOption);
        }

        public float GetDurabilityLossUnits()
        {
            return Animal.Template.CollectInfo.DurabilityLossUnits;
        }

        public float GetExperienceGain(float workTimeSeconds)
        {
            float normalizedWorkTime = WorkingPlace.GetNormalizedWorkTime(Animal.Template.CollectInfo.Duration, workTimeSeconds, Animal.Data.WorkingOption);
            return Animal.Template.CollectInfo.ExperienceGain * normalizedWorkTime * WorkingOption.GetFactor(Animal.Data.WorkingOption);
        }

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

        public void InitializeSlaveAnimationController(Animations.AutoAnimationController masterController)
        {
        }

        public ContextMenuButtonConfig GetJobButtonConfig()
        {
            // The label shows the first result's raw template quantity, such as "3x", without drop
            // bonus or factor. Results must hold at least one entry, or First throws.
            return new ContextMenuButtonConfig()
            {
                Icon = GetIcons().FirstOrDefault(),
                Label = Animal.Template.CollectInfo.Results.First().Quantity + "x",
            };
        }

        public IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            // Options are built from the collect duration, and 4 is passed straight to
            // WorkingOption.CreateOptions.
            return WorkingOption.CreateOptions(Animal.Template.CollectInfo.Duration, 4);
        }

        public WorkingPlaceResultType ResultType { get { return WorkingPlaceResultType.None; } }

        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            // Only hunger decides: while it is above zero the animal can't be collected yet,
            // whatever activities are asked for.
            if (Animal.Data.HungerValue > 0)
                return AnimalHasJobType.NotCollectableYet;

            return HasJobResultType.Accept;
        }

        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            // Returns true only for the not-collectable cause, after showing a red scrolling
            // message at the animal's center cell; other causes are left to the caller.
            if (cause == AnimalHasJobType.NotCollectableYet)
            {
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("may_not_collect_animal_yet"), Color.red, Owner.Spatial.CenterCell));
                return true;
            }
            return false;
        }

        public bool EntityClicked(bool ownPark)
        {
            // In the own park, with no collect running, opens the feed panel and reports the click
            // as handled, which together with AvoidContextMenuWhenHandled suppresses the context
            // menu; otherwise the click passes on.
            if (ownPark)
            {
                if (CompletionTime == null)
                {
                    _messageBus.Publish(new Info.ShowIngameInfoMessage(this, typeof(AnimalFeedIngameInfo), Owner));
                    return true;
                }
            }
            return false;
        }

        public bool AvoidContextMenuWhenHandled { get { return true; } }

        public Type ContextMenu { get { return null; } }
    }
}
