/*
 * Keeps a live list of employees that are idle: they have an employee data provider, are not
 * walking to an assignment, have no current assignment, have no living-place need, and are younger
 * than their lifespan. The list is rebuilt from the entity manager on every employee-related bus
 * message and on every game tick. Each rebuild refreshes the counter text and the cycler button's
 * interactable state, and closes the menu when the list is empty. Cycling moves an index through
 * the list and marks that employee's data provider as Selected. It then opens the animated mini
 * menu with the employee's level and a cloned live view, which CloseEmployeeMiniMenu destroys
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Employees.Living;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Employees.Messages;

namespace GalsaNia.Assets.Quatatia.Modules.Employees.Scripts {
    public class UnassignedEmployeeCyclerWidget : ViewModelBehavior {

        /// <summary>
        /// The employee currently marked as selected. It is set either by cycling here or by an
        /// EmployeeSelectedMessage from elsewhere.
        /// </summary>
        private GameEntity _selectedEmployee;
        /// <summary>
        /// The employee whose clone is shown in the live view. Cycling compares against it to skip
        /// rebuilding the clone, and CloseEmployeeMiniMenu clears it so the next selection builds a
        /// fresh one.
        /// </summary>
        private GameEntity _lastSelectedEmployee;
        private IEntityManager _entityManager;
        private ISoundManager _soundManager;
        private IInputManager _input;

        /// <summary>
        /// Rebuilt from scratch by UpdateList. It is only created in OnAwake, so it is null before
        /// that, which SelectNextEmployee checks.
        /// </summary>
        private List<GameEntity> _unassignedEmployees;
        /// <summary>
        /// Position in _unassignedEmployees. It survives list rebuilds, so the entity it points to
        /// can change after a rebuild.
        /// </summary>
        private int _selectedIndex;

        public Text DudeCounter;
        public Text Level;
        public Transform Selection;
        public UIGameEntityView GameEntityView;
        public Animator Animator;
        public Button CyclerButton;

        /// <summary>
        /// Reads as closed whenever the animator is inactive or disabled, whatever the parameter
        /// holds. The setter only writes the parameter and plays a sound on a real change, so the
        /// repeated closes from UpdateList on every tick stay silent.
        /// </summary>
        private bool IsOpen {
            get {
                return Animator.isActiveAndEnabled && Animator.GetBool("IsOpen");
            }
            set {
                if (Animator.GetBool("IsOpen") != value) {
                    Animator.SetBool("IsOpen", value);
                    _soundManager.PlaySound(value ? "menu_open" : "menu_close");
                }
            }
        }
        /// <summary>
        /// The entity manager comes from the instance manager's Own instance. Every subscription
        /// goes through AddSubscribtionForCleanup so it is released with the behaviour.
        /// </summary>
        protected override void registerServices() {
            base.registerServices();
            _entityManager = _serviceLocator.GetService<IInstanceManager>().Own.EntityManager;
            _soundManager = _serviceLocator.GetService<ISoundManager>();
            _input = _serviceLocator.GetService<IInputManager>();

            AddSubscribtionForCleanup(_bus.Subscribe<UnassignEmployeeMessage>(OnUnassignEmployee));
            AddSubscribtionForCleanup(_bus.Subscribe<AssignEmployeeMessage>(OnAssignEmployee));
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeesChangedMessage>(OnEmployeeChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeeGoesToWorkMessage>(OnEmployeeGoesToWork));
            AddSubscribtionForCleanup(_bus.Subscribe<CanceledEmployeeGoesToWorkMessage>(OnCanceledEmployeeGoesToWork));
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeeSelectedMessage>(OnEmployeeSelected));
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeeDeselectedMessage>(OnEmployeeDeselected));
            AddSubscribtionForCleanup(_bus.Subscribe<GameTickMessage>(OnGameTick));
            AddSubscribtionForCleanup(_bus.Subscribe<MissingWorkerMessage>(OnMissingWorkerPinClicked));
        }

        /// <summary>
        /// Only records the selection; it neither opens the menu nor rebuilds the list.
        /// </summary>
        private void OnEmployeeSelected(EmployeeSelectedMessage employeeSelectedMessage) {
            _selectedEmployee = employeeSelectedMessage.Employee.Owner;
        }

        /// <summary>
        /// UpdateList reads _entityManager, which is only set in registerServices, so this relies
        /// on that having run first.
        /// </summary>
        public override void OnAwake() {
            base.OnAwake();

            _unassignedEmployees = new List<GameEntity>();
            UpdateList();
        }

        /// <summary>
        /// The message carries a data provider, so it is compared with the tracked entity's
        /// EmployeeDataProvider module. The menu closes only if that employee is the one
        /// deselected.
        /// </summary>
        private void OnEmployeeDeselected(EmployeeDeselectedMessage msg) {
            if (_selectedEmployee != null && msg.Employee == _selectedEmployee.GetModule<EmployeeDataProvider>()) {
                CloseEmployeeMiniMenu();
            }

            UpdateList();
        }

        private void OnUnassignEmployee(UnassignEmployeeMessage msg) {
            UpdateList();
        }

        private void OnAssignEmployee(AssignEmployeeMessage msg) {
            UpdateList();
        }

        private void OnEmployeeChanged(EmployeesChangedMessage msg) {
            UpdateList();
        }

        /// <summary>
        /// Closes the menu only when the employee that set off to work is the one tracked here.
        /// </summary>
        private void OnEmployeeGoesToWork(EmployeeGoesToWorkMessage msg) {
            if (_selectedEmployee != null && msg.Employee == _selectedEmployee.GetModule<EmployeeDataProvider>()) {
                CloseEmployeeMiniMenu();
            }

            UpdateList();
        }

        private void OnCanceledEmployeeGoesToWork(CanceledEmployeeGoesToWorkMessage msg) {
            UpdateList();
        }

        /// <summary>
        /// Rebuilding on every tick keeps the counter in step with changes that no message reports,
        /// such as an employee reaching its lifespan.
        /// </summary>
        private void OnGameTick(GameTickMessage msg) {
            UpdateList();
        }

        /// <summary>
        /// A click on a missing-worker pin jumps to the next idle employee.
        /// </summary>
        private void OnMissingWorkerPinClicked(MissingWorkerMessage msg) {
            SelectNextEmployee();
        }

        private void UpdateList() {
            _unassignedEmployees.Clear();

            IEnumerable<GameEntity> employees = _entityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES);
            foreach (GameEntity entity in employees) {
                EmployeeDataProvider dataProvider = entity.GetModule<EmployeeDataProvider>();
                // All five conditions must hold. For example, an employee with no assignment whose
                // living-place module reports a need is left out.
                if (dataProvider != null
                    && !dataProvider.WalkingToAssignment
                    && dataProvider.CurrentAssignment == null
                    && !entity.GetModule<EmployeeLivingPlaceModule>().HasNeed()
                    && dataProvider.Data.Age < dataProvider.Data.LifeSpan) {
                    _unassignedEmployees.Add(entity);
                }
            }

            // With nobody idle the mini menu is forced shut.
            if (_unassignedEmployees.Count == 0) {
                IsOpen = false;
            }

            if (CyclerButton != null)
            {
                // Without a TutorialButton only the count matters. With one, its Active flag must
                // also be true.
                CyclerButton.interactable = _unassignedEmployees.Count > 0 // check for employees
                                            && (CyclerButton.GetComponent<TutorialButton>() == null ||   // if contains tutorial button, check for active 
                                            CyclerButton.GetComponent<TutorialButton>().Active);
            }

            // Concatenating with string.Empty turns the count into text, for example 3 becomes
            // "3".
            DudeCounter.text = _unassignedEmployees.Count + string.Empty;
        }

        /// <summary>
        /// Refreshes the list first so the index applies to the current set. Then it wraps forward:
        /// with 3 entries, index 2 goes to 0. With an empty list the index becomes 0 and
        /// SelectEmployee returns at once.
        /// </summary>
        public void SelectNextEmployee() {
            if (_unassignedEmployees == null) {
                return;
            }

            UpdateList();
            _selectedIndex = (_selectedIndex + 1 >= _unassignedEmployees.Count) ? 0 : _selectedIndex + 1;
            SelectEmployee();
        }

        public void SelectPreviousEmployee() {
            // Wraps backward without refreshing the list. With 3 entries, index 0 goes to 2 and
            // index 2 goes to 1, and an index above the count also jumps to the last entry.
            _selectedIndex = (_selectedIndex - 1 < 0 || _selectedIndex > _unassignedEmployees.Count) ? _unassignedEmployees.Count - 1 : _selectedIndex - 1;
            SelectEmployee();
        }

        /// <summary>
        /// Clears the Selected flag on the previous employee, takes the entry at _selectedIndex,
        /// marks it Selected, opens the menu and shows its level. The live view is rebuilt only
        /// when the entity differs from the one already shown.
        /// </summary>
        private void SelectEmployee() {
            if (_unassignedEmployees == null || _unassignedEmployees.Count <= 0) {
                return;
            }

            if (_selectedEmployee != null) {
                EmployeeDataProvider selectedEmployeeDataProvider = _selectedEmployee.GetModule<EmployeeDataProvider>();
                // If the previous entity has no data provider, nothing changes and the selection
                // stays where it was.
                if (selectedEmployeeDataProvider == null) {
                    return;
                }

                selectedEmployeeDataProvider.Selected = false;
            }

            _selectedEmployee = _unassignedEmployees.ElementAt(_selectedIndex);

            // Stops here when the entity is the one already shown, so the menu and the live view
            // stay as they are.
            if (_selectedEmployee == null || _selectedEmployee == _lastSelectedEmployee) {
                return;
            }

            EmployeeDataProvider employeeData = _selectedEmployee.GetModule<EmployeeDataProvider>();
            if (employeeData == null) {
                return;
            }                
            if (!employeeData.Selected)
            {
                employeeData.Selected = true;
            }

            IsOpen = true;

            if (employeeData.Data != null && employeeData.Data.Experience != null) {
                // Level text is written only when data and experience exist; otherwise the last
                // shown level stays.
                Level.text = employeeData.Data.Experience.Level.ToString();
            }

            if (_lastSelectedEmployee != _selectedEmployee) {
                UpdateLiveViewGameObject(employeeData);
            }
            _lastSelectedEmployee = _selectedEmployee;
        }

        /// <summary>
        /// Destroys any earlier clone, then clones the owner entity at (0, 150, 0) turned 180
        /// degrees about Y. The view camera is enabled through EntityCloner's coroutine.
        /// </summary>
        private void UpdateLiveViewGameObject(EmployeeDataProvider employeeData) {
            DestroyLiveViewGameObject();
            
            if (employeeData != null && GameEntityView != null) {
                GameEntityView.GameObject = EntityCloner.Clone(employeeData.Id, employeeData.Owner, new Vector3(0, 150, 0), Quaternion.Euler(new Vector3(0, 180, 0)));
				StartCoroutine(EntityCloner.EnableCameraDelayed(GameEntityView.Camera));
            }
        }

        private void DestroyLiveViewGameObject() {
            if (GameEntityView.GameObject != null) {
                Destroy(GameEntityView.GameObject);
                GameEntityView.GameObject = null;
            }
        }

        /// <summary>
        /// Clearing _lastSelectedEmployee means reopening on the same employee builds a new clone.
        /// The employee's Selected flag is left as it is.
        /// </summary>
        public void CloseEmployeeMiniMenu() {
            DestroyLiveViewGameObject();
            _lastSelectedEmployee = null;
            IsOpen = false;
        }

        /// <summary>
        /// Needs _selectedEmployee to be set. Publishes a FocusMessage for its spatial cell on the
        /// bus taken from ServiceLocator.Instance.
        /// </summary>
        public void FocusEmployee() {
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new FocusMessage(_selectedEmployee.Spatial.Cell, this));
        }
    }
}
