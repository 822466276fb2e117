/*
 * Runs an input mode that sends a selected employee to a working spot. The constructor cancels the
 * employee's current job, hides its pins and subscribes to deselection messages, and Start
 * registers the mode as a pin click handler. Selecting an entity with worker assignment modules
 * filters them by what the employee could accept and by the employee's own assignment validators.
 * If several remain, the player picks one from a context menu; if one remains, it is taken
 * directly. A chosen spot may open a working options menu, sometimes followed by a premium
 * purchase popup, before AssignEmployee starts the walk and OnTargetReached or OnTargetNotReached
 * finishes or rolls it back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// This input mode is in charge of handling the assignment of employees to working spots
    /// until the employee is sitting at the selected working spots, all user input for any object is blocked
    /// </summary>
    public class EmployeeAssignmentInputMode : IInputMode, IPinClickHandler
    {
        /// <summary>
        /// Set to false by Cancel and Commit; OnTargetReached only stops the input mode while this
        /// is still true, so a late arrival does not stop a mode that has already ended.
        /// </summary>
        private bool _running = true;

        [NotNull] private readonly EmployeeDataProvider _employee;
        private readonly ISoundManager _soundManager;
        private readonly IInputManager _input;
        private readonly IMessageBus _bus;
        private IPaymentManager _payment;
        private IWorkerAssignmentModule _assignment;
        private EmployeeBehaviour _behaviour;
        /// <summary>
        /// True while the working options menu opened by ShowWorkingOptions is expected to be open;
        /// OptionsMenuClosed resets it on every close.
        /// </summary>
        private bool _optionsMenuVisible;
        private IUnlockManager _unlockManager;
        /// <summary>
        /// Kept so that Cancel and Commit can unsubscribe the handler registered in the
        /// constructor.
        /// </summary>
        private MessageSubscriptionToken _deselectedToken;

        /// <summary>
        /// Callback type through which DetermineAssignment hands over the module the employee
        /// should work at.
        /// </summary>
        private delegate void AssignmentChosen(IWorkerAssignmentModule module);

        public EmployeeAssignmentInputMode([NotNull] EmployeeDataProvider employee, IInputManager input, IMessageBus bus, ISoundManager soundManager)
        {
            _employee = employee;
            // Clears any working option left over from an earlier assignment, so OptionsMenuClosed
            // only acts on a choice made in this mode.
            _employee.SelectedOption = null;
            _behaviour = employee.Owner.GetModule<AgentModule>().GetBehaviour<EmployeeBehaviour>(); 
            _behaviour.Selected = true;
            _input = input;
            _bus = bus;
            _soundManager = soundManager;
            _unlockManager = ServiceLocator.Instance.GetService<IUnlockManager>();
            _payment = ServiceLocator.Instance.GetService<IPaymentManager>();

            // The employee stops whatever job it is doing as soon as the mode is created, before
            // Start runs.
            _employee.Owner.GetModule<AgentModule>().CancelCurrentJob();
            _employee.Owner.GetModule<PinModule>().HideAllPins();

            _deselectedToken = _bus.Subscribe<EmployeeDeselectedMessage>(OnEmployeeDeselected);
        }

        public EmployeeDataProvider SelectedEmployee { get { return _employee; } }

        private void OnEmployeeDeselected(EmployeeDeselectedMessage employeeDeselectedMessage)
        {
            Cancel();
        }

        public void Start()
        {
            // If the employee is no longer selected, no pin click validator is registered and the
            // behaviour keeps its current selection state.
            if(!_employee.Selected)
                return;
            PinUIRenderManager.Instance.AddPinClickValidator(this);
            _behaviour.Selected = true;
        }

        public void Cancel()
        {
            // Checks the type of the current mode, not this instance, so any running
            // EmployeeAssignmentInputMode is stopped as cancelled.
            if (_input.GetCurrentInputMode() is EmployeeAssignmentInputMode)
                _input.StopInputMode(InputModeStop.Cancelled);

            PinUIRenderManager.Instance.RemovePinClickValidator(this);

            if (_behaviour != null)
                _behaviour.Selected = false;

            _running = false;
            _bus.Unsubscribe<EmployeeDeselectedMessage>(_deselectedToken);

            if (_employee != null && _employee.Owner != null)
            {
                var agentModule = _employee.Owner.GetModule<AgentModule>();
                // Only a WaitForPlayerInputJob is cancelled here, so a walk or other job already
                // underway is left running.
                if (agentModule != null && agentModule.CurrentJobIsOfType<WaitForPlayerInputJob>())
                {
                    agentModule.CancelCurrentJob();
                }
            }
            // A null menu type is passed, unlike the typed hide messages elsewhere in this class.
            _bus.Publish(new HideContextMenuMessage(this, null));
        }

        public void Commit()
        {
            PinUIRenderManager.Instance.RemovePinClickValidator(this);
            _behaviour.Selected = false;
            _running = false;
            _bus.Unsubscribe<EmployeeDeselectedMessage>(_deselectedToken);
            // Unlike Cancel, this cancels the employee's current job whatever its type.
            if (_employee != null)
                _employee.Owner.GetModule<AgentModule>().CancelCurrentJob();
        }

        public bool HandlesPinClick(PinConfig pin)
        {
            // Only pins with these two icon names are claimed by this mode; HandlePinClick then
            // treats the clicked pin's entity like a selected entity.
            if (pin.IconName == "missing_worker_icon" || pin.IconName == "upgrade_missing_worker_icon")
            {
                return true;
            }
            return false;
        }

        public void HandlePinClick(PinConfig pin, GameEntity entity)
        {
            OnEntitySelected(entity);
        }

        public void OnClicked(Cell cell)
        {
            // only move the pivot cell to the desired target, the rest of the cells take care of themselves
            _behaviour.MoveTo(_employee.Owner.Spatial.Cell , cell , PathGroups.UnassignedDudes, null, null);
        }

        /// <summary>
        /// An entity can carry both an EmployeeDataProvider and worker assignment modules, in which
        /// case both branches below run.
        /// </summary>
        public void OnEntitySelected(GameEntity entity)
        {
            // Clicking any entity while the options menu is open drops the pending assignment and
            // option, so a later OptionsMenuClosed finds nothing to assign.
            if (_optionsMenuVisible)
            {
                _assignment = null;
                _employee.SelectedOption = null;
            }

            if (entity.HasModule<EmployeeDataProvider>())
            {
                var employee = entity.GetModule<EmployeeDataProvider>();
                // Clicking a different employee deselects the current one before the mode is
                // cancelled and the selection is passed back to the input manager as a normal
                // entity selection.
                if (employee != _employee && _employee != null)
                {
                    _employee.Selected = false;
                }

                Cancel();
                _input.InjectEntitySelected(employee.Owner);
            }

            if (entity.HasModule<IWorkerAssignmentModule>())
            {
                // The callback stores the chosen module in _assignment before ShowWorkingOptions,
                // which may pass that field to AssignEmployee.
                DetermineAssignment(entity, (IWorkerAssignmentModule module) =>
                {
                    _assignment = module;
                    _employee.SelectedOption = null;
                    ShowWorkingOptions(_employee, module);
                });
            }
        }

        public void OnEntityHeldDown(GameEntity entity)
        {
            if (entity.HasModule<EmployeeDataProvider>())
            {
                var employee = entity.GetModule<EmployeeDataProvider>();
                // Cancels this mode first, then lets the held employee handle the click itself.
                Cancel();
                employee.EntityClicked(true);
            }
        }

        private void DetermineAssignment(GameEntity entity, AssignmentChosen callback)
        {
            // The LINQ queries below are deferred, so each Count() or First() call evaluates
            // CouldAccept and MayAssignTo again.
            var assignments = entity.GetModules<IWorkerAssignmentModule>();

            // get all jobs in which the employee can work
            var possibilities = assignments.Where(a => a.CouldAccept(_employee) == HasJobResultType.Accept);

            // there are building restrictions
            var validators = _employee.Owner.GetModules<IEmployeeAssignmentValidator>();
            if (possibilities.Count() > 0)
            {
                // A validator answer of Accept or None lets an assignment through. For example,
                // with spots A and B both accepted and one validator returning None for A and a
                // rejection for B, only A remains and the callback runs for it without a menu.
                if (validators.Count() > 0)
                {
                    // check restrictions and add them
                    var restrictedByBuilding = possibilities.Where(assignment =>
                        validators.All(validator =>
                    {
                        var result = validator.MayAssignTo(assignment);
                        return result == HasJobResultType.Accept || result == HasJobResultType.None;
                    }));

                    // no assignment is restriction free
                    if (restrictedByBuilding.Count() == 0)
                    {
                        // show the select job menu stating why the first one is failing
                        var firstFail = possibilities.First();
                        foreach (var validator in validators)
                        {
                            var buildingResult = validator.MayAssignTo(firstFail);
                            if (buildingResult != HasJobResultType.Accept && buildingResult != HasJobResultType.None)
                            {
                                validator.VisualiseCause(buildingResult,_bus);
                                break;
                            }
                        }
                    }

                    possibilities = restrictedByBuilding;
                }

                // more than one -> give choice to the player
                if (possibilities.Count() > 1)
                {
                    var options = new List<ContextMenuButtonConfig>();
                    foreach (var assignment in possibilities)
                    {
                        // Copies the loop variable so each button's closure keeps its own
                        // assignment.
                        var acceptedNew = assignment;
                        var config = assignment.GetJobButtonConfig();
                        config.ClickDelegate += (ContextMenuButton button) =>
                            {
                                callback(acceptedNew);
                                _bus.Publish(new HideContextMenuMessage(this, typeof(EmployeeChooseJobMenu)));
                            };
                        options.Add(config);
                    }

                    // The menu is anchored at the clicked entity, and each button both reports its
                    // assignment and hides this menu.
                    _bus.Publish(new ShowContextMenuMessage(this, typeof(EmployeeChooseJobMenu), entity,
                        new ContextMenuBaseConfig() { Buttons = options }));
                }
                else if (possibilities.Count() == 1)
                    callback(possibilities.First());
            }
            else
            {
                // employee can't work there -> why?
                var assignment = assignments.FirstOrDefault(wam =>
                    wam.CouldAccept(_employee) != HasJobResultType.None);
                if (assignment != null)
                {
                    // In this branch a validator counts as failing for any result other than
                    // Accept, including None.
                    var failedValidator = validators.FirstOrDefault(v =>
                        v.MayAssignTo(assignment) != HasJobResultType.Accept);
                    if (failedValidator != null)
                    {
                        failedValidator.VisualiseCause(failedValidator.MayAssignTo(assignment), _bus);
                    }
                    else
                    {
                        var job = assignment.CouldAccept(_employee);
                        assignment.VisualizeCause(job, _employee);
                    }
                }
            }
        }

        /// <summary>
        /// Sets _assignment, shows the highlight effect, then starts the walk; the remaining steps
        /// run only if MoveTo returns true.
        /// </summary>
        private void AssignEmployee(IWorkerAssignmentModule assignment)
        {
            _assignment = assignment;

            PlayAssignmentEffect();
            var target = _assignment.GetWorkingCell(_employee.Owner.Spatial.Cell);
            // Captures the module now so the arrival callback restores _assignment to it even if
            // the field has been cleared or replaced while walking.
            var walkTarget = _assignment;
            if(!_behaviour.MoveTo(_employee.Owner.Spatial.Cell, target, _assignment.AllowedPathGroups, () => { _assignment = walkTarget; OnTargetReached(); }, OnTargetNotReached))
                return;

            _employee.WalkingToAssignment = true;
            _assignment.RegisterWalkingWorker(_employee);

            var pinIds = _assignment.GetIcons(_employee);
            foreach (var pinId in pinIds)
            {
                // Each icon becomes a bubble pin with infinite duration, visible on and off
                // screen, kept on click and raised by 60, shown on both the employee and the
                // working spot.
                var pin = new PinConfig(pinId, PinBaseType.Bubble, float.PositiveInfinity);
                pin.ShowOffSceen = true;
                pin.ShowOnScreen = true;
                pin.RemoveOnClick = false;
                pin.OffsetY = 60;

                _employee.Owner.GetModule<PinModule>().ShowPin(pin);
                _assignment.Owner.GetModule<PinModule>().ShowPin(pin);
            }

            _employee.Selected = false;
            _bus.Publish(new EmployeeGoesToWorkMessage(_employee));
        }

        /// <summary>
        /// Skips the menu and assigns at once when the module has no working options or the working
        /// options feature is still locked.
        /// </summary>
        private void ShowWorkingOptions(EmployeeDataProvider employee, IWorkerAssignmentModule assignment)
        {
            var options = assignment.GetWorkingOptions();
            if (options == null || options.Count() == 0 || !_unlockManager.IsObjectUnlocked((MongoId)"feature_working_options"))
            {
                AssignEmployee(_assignment);
                return;
            }
    
            var menuOptions = new List<ContextMenuButtonConfig>();
            foreach (var option in options)
            {
                var optionLocal = option;
                var config = assignment.GetOptionButtonConfig(option);
                // Each option button only records the choice and closes the menu; the assignment
                // itself happens in OptionsMenuClosed.
                config.CloseOnClick = true;
                config.ClickDelegate += (ContextMenuButton button) =>
                {
                    employee.SelectedOption = optionLocal;
                };
                menuOptions.Add(config);
            }

            _optionsMenuVisible = true;
            _bus.Publish(new ShowContextMenuMessage(this, typeof(ChooseWorkingOptionMenu), assignment.Owner,
                new ContextMenuBaseConfig()
                {
                    Buttons = menuOptions,
                    OnClosed = OptionsMenuClosed
                }));
        }

        /// <summary>
        /// Acts only if the menu is still marked visible, a module is pending and an option is set
        /// when the menu reports closing; otherwise closing just clears the flag.
        /// </summary>
        private void OptionsMenuClosed()
        {
            if (_optionsMenuVisible && _assignment != null && _employee.SelectedOption != null)
            {
                _optionsMenuVisible = false;
                // An option with a positive premium value opens a purchase popup instead of
                // assigning directly.
                if (_employee.SelectedOption.Premuim > 0)
                {
                    ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(_ShowPremiumWorkingOptionMessage());
                }
                else
                {
                    AssignEmployee(_assignment);
                }
            }
            _optionsMenuVisible = false;
        }

        private IEnumerator _ShowPremiumWorkingOptionMessage()
        {
            // Waits until the end of the frame before the purchase popup is published.
            yield return new WaitForEndOfFrame();
            // The buy option key is built from the option value, so an option "x" looks up
            // "working_option_x_premium".
            var price = _payment.GetBuyOption("working_option_" + _employee.SelectedOption.Option + "_premium");
            _bus.Publish(new ShowPopupMessage(this,
                NotificationConfigBuilder.CreatePopupNotificationConfig(
                    Loca.Get("buy_working_option_title"), Loca.Get("buy_working_option_content"),
                    _ => AssignEmployee(_assignment), new IBasePrice[] { price })));
        }

        private void OnTargetReached()
        {
            if(_running)
                _input.StopInputMode(InputModeStop.Completed);

            // Clears the pins shown by AssignEmployee and the walking registration before the
            // worker is assigned.
            _employee.Owner.GetModule<PinModule>().HideAllPins();
            _employee.WalkingToAssignment = false;
            _assignment.DeRegisterWalkingWorker(_employee);
            // Assign is only called while the spot still has an owner; the walking registration is
            // removed either way.
            if (_assignment.Owner != null)
            {
                _assignment.Owner.GetModule<PinModule>().HideAllPins();
                _assignment.Assign(_employee);
            }

            if (_optionsMenuVisible)
            {
                _bus.Publish(new HideContextMenuMessage(this, typeof(ChooseWorkingOptionMenu)));
            }
        }

        /// <summary>
        /// Undoes the walking flag, pins and walking registration set by AssignEmployee, using the
        /// current _assignment rather than the captured one, and tells listeners the trip was
        /// cancelled.
        /// </summary>
        private void OnTargetNotReached()
        {
            _employee.WalkingToAssignment = false;

            _employee.Owner.GetModule<PinModule>().HideAllPins();

            if (_assignment != null)
            {
                _assignment.DeRegisterWalkingWorker(_employee);
                _assignment.Owner.GetModule<PinModule>().HideAllPins();
            }

            if (_optionsMenuVisible)
            {
                _bus.Publish(new HideContextMenuMessage(this, typeof(ChooseWorkingOptionMenu)));
            }

            _bus.Publish(new CanceledEmployeeGoesToWorkMessage(_employee));
        }

        public void PlayAssignmentEffect()
        {
            // Takes the working spot's prefab instance from its renderer to place the highlight
            // effect.
            GameObject prefab = (_assignment.Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject;


            // Position and extents stay zero when no prefab object is found; extents also stay
            // zero when it has no child renderer.
            Vector3 pos = new Vector3(0, 0, 0);
            Vector3 _extents = new Vector3(0, 0, 0);
            if (prefab != null)
            {
                pos = prefab.transform.position;
                if (prefab.GetComponentInChildren<Renderer>() != null)
                    _extents = prefab.GetComponentInChildren<Renderer>().bounds.extents;
            }

            var effect = new ParticleVisualEffect(pos, _extents, "ObjectHighlightEffect", null);
            _bus.Publish(new EffectMessage(this, effect));
        }

        /// <summary>
        /// Edge scrolling, hot zones, cell tracking and press state are not used by this mode.
        /// </summary>
        public bool ShouldScrollAtBorder { get { return false; } }

        public bool IsHotZone(Cell cell)
        {
            return false;
        }

        public void SetCurrentCell(Cell cell)
        {
        }

        public void SetDown(bool down, Cell cell)
        {
        }
    }
}
