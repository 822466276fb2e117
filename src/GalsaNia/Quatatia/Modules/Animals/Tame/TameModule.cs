/*
 * Makes an untamed animal a one-worker job site for taming. It implements the working-place and
 * job-provider interfaces from the animal's tame template and its saved data. UpdateWorkTime
 * records the worker's progress and marks the animal's current job. UpdateSimulation shows a
 * finish pin once the tame completion time has passed, and shows an enclosure pin once the animal
 * is tamed. Committing the finish pin runs TameFinishedCommand. Clicking a tamed animal in the
 * player's own park either starts the enclosure-assignment input mode or, when no entity can host
 * it, shows a popup that leads to the enclosure construction window.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Game.Input;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;

namespace GalsaNia.Quatatia.Modules.Animals.Tame
{
    public class TameModule : IGameEntityModule, IWorkingPlace, IJobProvider, ISimulationListener, ITimeProvider, System.IDisposable, IPinActionHandler, IEntityClickedModule
    {
        private TimeStateProvider _timeText;
        private AnimalDataProvider _animal;
        private IMessageBus _messageBus;
        private bool _isWorkerWalking;

        public TameModule(AnimalDataProvider animal, IMessageBus bus)
        {
            _animal = animal;
            _messageBus = bus;
        }

        public GameEntity Owner { get; set; }

        public AnimalDataProvider Animal { get { return _animal; } }

        /// <summary>
        /// Setting this also copies the flag to the animal's WorkerOnTheWay, so the two values stay
        /// in sync as long as writes go through this property.
        /// </summary>
        public bool IsWorkerWalking
        {
            get
            {
                return this._isWorkerWalking;
            }
            set
            {
                this._isWorkerWalking = value;
                this.Animal.WorkerOnTheWay = value;
            }
        }

        public IWorkingPlaceTemplate WorkingPlaceTemplate
        {
            get { return _animal.Template.TameInfo; }
        }

        public IWorkingPlaceData WorkingPlaceData
        {
            get { return _animal.Data; }
        }

        public WorkingPlaceType WorkingPlaceType { get { return WorkingPlaceType.ANIMAL_TAME; } }

        public PathGroups AllowedPathGroups
        {
            get { return PathGroups.UnassignedDudes | PathGroups.Enclosure | PathGroups.EnclosureEntrance; }
        }

        public string WorkingPlaceId { get { return _animal.Id; } }

        public string WorkingPlaceName { get { return (string)_animal.Template.id; } }
        /// <summary>
        /// Hands the tame duration from the template to the shared WorkingPlace calculation. Then
        /// the job flag is set: a bonus of zero or less clears the animal's job to None, and any
        /// positive bonus marks it Tame.
        /// </summary>
        public void UpdateWorkTime(float workBonus)
        {
            WorkingPlace.UpdateWorkTime(this, workBonus, _animal.Template.TameInfo.duration);
            if (workBonus <= 0f)
            {
                _animal.Data.CurrentJob = AnimalJob.None;
            }
            else
            {
                _animal.Data.CurrentJob = AnimalJob.Tame;
            }
        }

        /// <summary>
        /// Null unless the current job is Tame, so a stored completion time from an unassigned
        /// animal is not exposed.
        /// </summary>
        public Helper.EpochTime CompletionTime
        {
            get
            {
                return _animal.Data.CurrentJob == AnimalJob.Tame ? _animal.Data.CompletionTime : null;
            }
        }

        public int MaxWorkers { get { return 1; } }
        public float WorkBonus { get { return _animal.Data.WorkBonus; } }
        /// <summary>
        /// Taming costs a flat durability amount from the template, whatever the working time.
        /// </summary>
        public float GetDurabilityLoss(float workTimeSeconds)
        {
            return _animal.Template.TameInfo.DurabilityLoss;
        }

        public float GetDurabilityLossUnits()
        {
            return _animal.Template.TameInfo.DurabilityLoss;
        }

        /// <summary>
        /// Scales linearly with time: an ExperienceGain of 0.5 over 120 seconds yields 60.
        /// </summary>
        public float GetExperienceGain(float workTimeSeconds)
        {
            return _animal.Template.TameInfo.ExperienceGain * workTimeSeconds;
        }

        public int GetNeededFood()
        {
            // Returns 0 when no tame template is set.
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
            // Uses the first entry of GetIcons, currently "icon_farming_animals".
            return new ContextMenuButtonConfig { Icon = GetIcons().FirstOrDefault() };
        }

        public IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            return null;
        }

        public WorkingPlaceResultType ResultType { get { return WorkingPlaceResultType.None; } }

        /// <summary>
        /// Ignores the requested activity types; any living, untamed animal accepts a worker.
        /// </summary>
        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {

            return _animal.Alive && !_animal.Data.Tamed ? HasJobResultType.Accept : HasJobResultType.None;
        }

        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            return false;
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        /// <summary>
        /// Ends the time display and drops the reference, so calling it again has no effect.
        /// </summary>
        private void ClearTimeText()
        {
            if (this._timeText != null)
            {
                this._timeText.End();
                this._timeText = null;
            }
        }

        /// <summary>
        /// The "icon_finish_2" pin type is the value CommitPinAction matches against, so both
        /// strings must stay equal.
        /// </summary>
        private readonly PinConfig _finishPinConfig =
            new PinConfig("icon_finish_2", PinBaseType.Info, float.PositiveInfinity) { Depth = 2, SpawnPinsForAssignedEmployees = true, IconName = "icon_finish" };
        public void UpdateSimulation()
        {
            if (!_animal.Data.Tamed)
            {
                // The finish pin is managed only while a tame job with a completion time is
                // running, and only on entities that have a PinModule.
                if (_animal.Data.CurrentJob == AnimalJob.Tame && _animal.Data.CompletionTime != null)
                {
                    if (Owner.HasModule(typeof(PinModule)))
                    {
                        // At zero seconds remaining the finish pin shows, but the time text is
                        // cleared only once the remaining time turns negative.
                        if (_animal.Data.CompletionTime.GetRemainingSeconds() <= 0)
                        {
                            Owner.GetModule<PinModule>().ShowPin(_finishPinConfig);
                        }
                        else
                        {
                            Owner.GetModule<PinModule>().HidePin(_finishPinConfig);
                        }

                        if (this._timeText != null && CompletionTime.GetRemainingSeconds() < 0)
                        {
                            this.ClearTimeText();
                        }
                    }
                }
            }
            // Runs every update whatever the job state: a tamed animal shows the enclosure speech
            // pin, and an untamed one hides it.
            if (_animal.Data.Tamed)
            {
                Owner.GetModule<PinModule>().ShowPin(new PinConfig("constructions/construction_enclosure_round_small", PinBaseType.Speech, float.PositiveInfinity));
            }
            else
            {
                Owner.GetModule<PinModule>().HidePin(new PinConfig("constructions/construction_enclosure_round_small", PinBaseType.Speech, float.PositiveInfinity));
            }
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Hides the finish pin before completing the tame so it cannot be committed twice. It
            // then calls EntityClicked as if in the own park, which opens enclosure assignment
            // only if the animal now reports Tamed.
            if (pinConfig.PinType == "icon_finish_2" && !_animal.Data.Tamed)
            {
                Owner.GetModule<PinModule>().HidePin(_finishPinConfig);

                TameFinishedCommand command = new TameFinishedCommand(this);
                command.Execute();
                this.EntityClicked(true);
            }
            else if (pinConfig.PinType == "constructions/construction_enclosure_round_small")
            {
                // The enclosure pin opens assignment only when the current instance is the
                // player's own park.
                this.EntityClicked(ServiceLocator.Instance.GetService<IInstanceManager>().IsOwn);
            }
        }

        public void Dispose()
        {
            this.ClearTimeText();
        }
        public bool IsSelectable()
        {
            return _animal.Data.Tamed;
        }

        /// <summary>
        /// Only tamed animals respond, and only in the own park. The method returns true for both
        /// the popup and the assignment branch, which tells the caller the click was handled.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if (IsSelectable() && ownPark)
            {
                // Collects every IHostsEntities module on entities in the own park's "GameObject"
                // renderer layer, for the check of whether any of them can take this animal.
                var entities = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager
                    .GetEntitiesOfRendererLayer("GameObject").SelectMany(each => each.GetModules<IHostsEntities>());
                if (!entities.Any(e => e.CanHost(Owner)))
                {
                    string text = Loca.Get("no_enclosure_popup_content");
                    string caption = Loca.Get("no_enclosure_popup_title");
                    _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, text, caption,
                        string.Empty, new[] { new NotificationButton(Loca.Get("alert_button_goto_shop"), OnGotoConstructionWindow) }));
                }
                else
                {
                    IInputManager inputManager = ServiceLocator.Instance.GetService<IInputManager>();
                    inputManager.StartInputMode(new AnimalTameAssignmentInputMode(_animal, inputManager, _messageBus, ServiceLocator.Instance.GetService<ISoundManager>()));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Button handler for the popup: opens the construction window on the Enclosure category
        /// with resources usable.
        /// </summary>
        private void OnGotoConstructionWindow(INotification notification)
        {
            ConstructionWindowAction action = new ConstructionWindowAction(string.Empty,
                ConstructionCategory.Enclosure);
            _messageBus.Publish(new Navigate(this, typeof(ConstructionWindow),
                NavigateAction.Show, WindowMode.RessourcesUsable, action));
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return true; }
        }

        public System.Type ContextMenu
        {
            get { return null; }
        }

        public IEnumerable<string> GetIcons(Employees.EmployeeDataProvider employee = null)
        {
            return new[] { "icon_farming_animals" };
        }
    }
}
