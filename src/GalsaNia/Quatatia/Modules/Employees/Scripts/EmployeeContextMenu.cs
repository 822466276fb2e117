/*
 * Drives a UI panel for one selected employee, showing name, level and XP bar, assignment status,
 * inventory, a swipe list of skills and a rendered clone of the employee's entity. It reacts to
 * bus messages. Selection messages set the shared `_selectedEmployee` and may open the panel,
 * while deselection, deinitialisation and going to work close it. Experience, skill and equipment
 * messages refresh parts of it. `SelectEmployee` must run before `ShowContextMenu`, because
 * showing reads the selected employee's data directly. While a selected employee is unassigned, an
 * `EmployeeAssignmentInputMode` is started, and closing the panel stops that mode.
 */
using GalsaNia.Core.Game.Input;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Employees.Skills.Scripts;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Modules.Experience.Messages;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Sound;

using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Random = UnityEngine.Random;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeContextMenu : ViewModelBehavior
    {
        public        Text                                        EmployeeName;
        public        Text                                        CurrentWork;
        public        GameObject                                  AssignmentInfo;
        public        InventoryWidget                             Inventory;
        public        UIGameEntityView                            GameEntityView;
        public        EmployeeXpBar                               EmployeeXpBar;
        public        Text                                        Level;
        public        ParticleSystem                              UpgradePulseEffect;
        public        Image                                       LvlUpImage;
        public        Image                                       SkillImage;
        private       EmployeeDataProvider                        _selectedEmployee;
        public        SwipeListConfig                             SkillSwipeList;
        private       SwipeListContentProvider<SkillViewModel, ISkill> _SkillPageContentProvider;
        private       System.Collections.Generic.List<ISkill>          _skills;
        private       IInputManager                               _input;
        private       ISoundManager                               _soundManager;
        private       IExperienceLevelProvider                    _experienceLevelProvider;
        private       IEmployeeManager                           _employeeManager;
        /// <summary>
        /// While true, selecting an employee opens the panel even if the message did not ask for
        /// it, and opening the warehouse with an employee already selected opens it as well.
        /// </summary>
        private       bool _warehouseIsOpen = false;

        public override void OnAwake()
        {
            base.OnAwake();
            _bus.Subscribe<EmployeeDeselectedMessage>(OnEmployeeDeselected);
            _bus.Subscribe<EmployeeSelectedMessage>(OnEmployeeSelected);
            _bus.Subscribe<EmployeeGoesToWorkMessage>(OnEmployeeGoesToWork);
            _bus.Subscribe<Core.Application.DeInitializeApplicationMessage>(OnDeInitialize);
            _bus.Subscribe<UnassignEmployeeMessage>(OnEmployeeUnassigned);
            _bus.Subscribe<WarehouseOpenedMessage>(OnWarehouseOpened);
            _bus.Subscribe<WarehouseClosedMessage>(OnWarehouseClosed);
            _bus.Subscribe<Navigate>(OnNavigate);
            
            _bus.Subscribe<ExperienceChangedMessage>(OnExperienceChanged);
            
            _bus.Subscribe<EquipmentEquippedMessage>(OnEquipmentEquipped);
            _bus.Subscribe<EquipmentUnEquippedMessage>(OnEquipmentUnEquipped);
        }

        /// <summary>
        /// Returns early with nothing selected, so an unrelated deselection publishes no closed
        /// message. Passing true skips clearing `Selected`, stopping input and `SelectEmployee`,
        /// and the field is then cleared directly.
        /// </summary>
        void OnEmployeeDeselected(EmployeeDeselectedMessage obj)
        {
            if (_selectedEmployee == null) return;
            
            CloseContextMenu(true);
            _selectedEmployee = null;
        }

        /// <summary>
        /// The panel starts hidden and only becomes visible through `ShowContextMenu`.
        /// </summary>
        void Start()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// These services are used by the handlers below, and `_input` is dereferenced without a
        /// null check on the close and selection paths.
        /// </summary>
        protected override void registerServices()
        {
            base.registerServices();
            _input = _serviceLocator.GetService<IInputManager>();
            _soundManager = _serviceLocator.GetService<ISoundManager>();
            _experienceLevelProvider = _serviceLocator.GetService<IExperienceLevelProvider>();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeeSkilledMessage>(OnSkillsChanged));
            _bus.Subscribe<HideContextMenuMessage>(OnHideContextMenu);
        }

        protected override void Init()
        {
            base.Init();
            RefreshInventory();
        }

        /// <summary>
        /// The widget gets the selected employee's data, or null when nothing is selected, so it
        /// follows every call to `SelectEmployee`.
        /// </summary>
        private void RefreshInventory()
        {
            if (Inventory != null)
            {
                Inventory.Employee = _selectedEmployee != null ? _selectedEmployee.Data : null;
            }
        }

        /// <summary>
        /// Requires a selected employee, since `Owner` is read without a check.
        /// </summary>
        public void ShowSkillPopup()
        {
            _selectedEmployee.Owner.GetModule<SkillModule>().ShowSkillPopup();
        }

        /// <summary>
        /// Requires a selected employee. Each call rebuilds the entity clone, clears `_skills`,
        /// refreshes the assignment, XP and skill list through `updateInfo`, then announces the
        /// opening.
        /// </summary>
        public void ShowContextMenu()
        {
            EmployeeName.text = _selectedEmployee.Data.Name.Translation;
            gameObject.SetActive(true);

            UpdateLiveViewGameObject();
            _skills = null;
            updateInfo();
            
            _bus.Publish(new EmployeeContextMenuOpenedMessage(this));
        }

        /// <summary>
        /// A user close (false) clears the employee's `Selected` flag, stops assignment input if it
        /// is active, and drops the selection. Message handlers pass true because selection state
        /// is handled by the sender. Both paths hide the panel, destroy the clone and publish the
        /// closed message.
        /// </summary>
        public void CloseContextMenu(bool triggeredByMessage = false)
        {
            if (!triggeredByMessage)
            {
                if (_selectedEmployee != null)
                    _selectedEmployee.Selected = false;
                if (_input.GetCurrentInputMode() is EmployeeAssignmentInputMode)
                {
                    _input.StopInputMode(InputModeStop.OnClosePopup);
                }
                SelectEmployee(null);
            }

            gameObject.SetActive(false);
            DestroyLiveViewGameObject();
            _skills = null;
            _bus.Publish(new EmployeeContextMenuClosedMessage(this));
        }

        public void CancelWork()
        {
            // Only a working, assigned employee with a current assignment can have work cancelled.
            if (_selectedEmployee == null || _selectedEmployee.CurrentAssignment == null || !_selectedEmployee.IsWorking || !_selectedEmployee.IsAssigned)
            {
                return;
            }

            // Unassigns only when more than one second of work remains. For example, 0.8 seconds
            // remaining does nothing. `keepSelected` then restarts assignment input if the
            // employee is now unassigned and refreshes the panel.
            if (_selectedEmployee.CurrentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 1)
            {
                var command = new UnassignEmployeeCommand(_selectedEmployee.CurrentAssignment, _selectedEmployee);
                command.Execute();
                keepSelected();
            }
        }

        public void EmployeeDetailClick()
        {
            // Cell Y maps to negative world Z, so cell (3, 5) focuses on (3, 0, -5).
            var vector3 = new Vector3(_selectedEmployee.Owner.Spatial.Cell.X, 0, -_selectedEmployee.Owner.Spatial.Cell.Y);
            _bus.Publish(new FocusTransformMessage(vector3, this));
        }

        /// <summary>
        /// Hides the panel without publishing a closed message, and stops assignment input with the
        /// reason `Other` rather than `OnClosePopup`.
        /// </summary>
        private void OnEmployeeGoesToWork(EmployeeGoesToWorkMessage message)
        {
            if (message.Employee == _selectedEmployee && _selectedEmployee != null)
            {
                gameObject.SetActive(false);
                DestroyLiveViewGameObject();
                if (_input.GetCurrentInputMode() is EmployeeAssignmentInputMode)
                {
                    _input.StopInputMode(InputModeStop.Other);
                }

                SelectEmployee(null);
            }
        }

        private void OnEmployeeSelected(EmployeeSelectedMessage message)
        {
            // Re-selecting the current employee is ignored.
            if (_selectedEmployee == message.Employee) return;
            
            SelectEmployee(message.Employee);
            // If the panel is already visible, switching employee refreshes it with the new data.
            if (_warehouseIsOpen || message.OpenContextMenu || gameObject.activeSelf)
            {
                ShowContextMenu();
            }

            // Reads `IsAssigned` on the message's employee, so the message must carry a non-null
            // employee.
            if (!_selectedEmployee.IsAssigned)
                _input.StartInputMode(new EmployeeAssignmentInputMode(_selectedEmployee, _input, _bus, _soundManager));

            AgentRenderComponent.OnEmployeeSelected(message.Employee.Owner);
        }

        /// <summary>
        /// Closes only for an assigned employee. `Selected` is cleared here because passing true
        /// skips that step, and `_selectedEmployee` stays set.
        /// </summary>
        private void OnHideContextMenu(HideContextMenuMessage hideContextMenuMessage)
        {
            if (_selectedEmployee == null || !_selectedEmployee.IsAssigned)
            {
                // context menu should still be visisble, don't deselect ui
                return;
            }

            _selectedEmployee.Selected = false;
            CloseContextMenu(triggeredByMessage: true);
        }

        /// <summary>
        /// Matches on `Data`, not the provider. It restarts assignment input so the freshly
        /// unassigned employee can be placed again.
        /// </summary>
        private void OnEmployeeUnassigned(UnassignEmployeeMessage message)
        {
            if (_selectedEmployee != null && _selectedEmployee.Data == message.Employee)
            {
                _input.StartInputMode(new EmployeeAssignmentInputMode(_selectedEmployee, _input, _bus, _soundManager));
            }
        }

        private void OnExperienceChanged(ExperienceChangedMessage message)
        {
            if (_selectedEmployee != null && _selectedEmployee.Owner == message.Owner)
            {
                UpdateExperienceInfos(message.NewValue);
            }
        }

        /// <summary>
        /// Looks up level info for the current and next level so the bar can show progress between
        /// them. For example, level 4 fetches infos for 4 and 5.
        /// </summary>
        private void UpdateExperienceInfos(IExperienceInfo experience)
        {
            IExperienceLevelInfo currentLevelInfo = _experienceLevelProvider.GetExperienceLevelInfo(experience.Level);
            IExperienceLevelInfo nextLevelInfo = _experienceLevelProvider.GetExperienceLevelInfo(experience.Level+1);
            
            
            EmployeeXpBar.UpdateProgress(experience, currentLevelInfo, nextLevelInfo);
            Level.text = experience.Level + string.Empty;

            // The image toggles sit inside this null check, so without a pulse effect neither
            // image changes.
            if (UpgradePulseEffect != null)
            {
                // Reads `Points` from the selected employee's data, not from the `experience`
                // argument. When it is above zero, the pulse and level-up image replace the skill
                // image.
                if (_selectedEmployee.Data.Experience.Points > 0)
                {
                    UpgradePulseEffect.gameObject.SetActive(true);
                    SkillImage.gameObject.SetActive(false);
                    LvlUpImage.gameObject.SetActive(true);
                }
                else
                {
                    UpgradePulseEffect.gameObject.SetActive(false);
                    SkillImage.gameObject.SetActive(true);
                    LvlUpImage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Requires a selected employee.
        /// </summary>
        private void keepSelected()
        {
            if (!_selectedEmployee.IsAssigned)
                _input.StartInputMode(new EmployeeAssignmentInputMode(_selectedEmployee, _input, _bus, _soundManager));

            updateInfo();
        }

        /// <summary>
        /// This is the only method that assigns `_selectedEmployee` other than clearing it on
        /// deselection, and it keeps the inventory and XP display in step with the selection.
        /// </summary>
        private void SelectEmployee(EmployeeDataProvider employee)
        {
            _selectedEmployee = employee;
            RefreshInventory();

            if (employee != null)
            {
                UpdateExperienceInfos(employee.Data.Experience);
            }
        }

        /// <summary>
        /// Closes as a message close and then clears through `SelectEmployee`, so the inventory
        /// widget is reset too.
        /// </summary>
        private void OnDeInitialize(Core.Application.DeInitializeApplicationMessage message)
        {
            if (_selectedEmployee != null)
            {
                CloseContextMenu(true);
                SelectEmployee(null);
            }
        }

        private void OnWarehouseOpened(WarehouseOpenedMessage msg) {
            _warehouseIsOpen = true;
            if(_selectedEmployee != null)
            {
                ShowContextMenu();
            }
        }

        private void OnWarehouseClosed(WarehouseClosedMessage msg) {
            _warehouseIsOpen = false;
        }

        /// <summary>
        /// A `Show` navigation stops input and then closes as a user close. `CloseContextMenu`
        /// stops input again only if assignment mode is still current.
        /// </summary>
        private void OnNavigate(Navigate nav) {
            if(nav.Action == NavigateAction.Show)
            {
                _input.StopInputMode(InputModeStop.OnClosePopup);
                CloseContextMenu();
            }
        }

        /// <summary>
        /// Compares the message's employee with the selected provider and redraws the level and XP
        /// display.
        /// </summary>
        private void OnSkillsChanged(EmployeeSkilledMessage msg)
        {
            if (_selectedEmployee == msg.Employee)
            {
                UpdateExperienceInfos(_selectedEmployee.Data.Experience);
            }
        }
        
        /// <summary>
        /// The old clone is destroyed first, so only one exists at a time. The new clone is placed
        /// 50 units up and turned 180 degrees around Y. Its camera starts disabled and is
        /// re-enabled by the `EntityCloner` coroutine.
        /// </summary>
        private void UpdateLiveViewGameObject()
        {
            DestroyLiveViewGameObject();

            if (_selectedEmployee != null && GameEntityView != null)
            {
                GameEntityView.GameObject = EntityCloner.Clone(_selectedEmployee.Id, _selectedEmployee.Owner, new Vector3(0, 50f, 0), Quaternion.Euler(new Vector3(0, 180f, 0)));

                GameEntityView.Camera.enabled = false;
                StartCoroutine(EntityCloner.EnableCameraDelayed(GameEntityView.Camera));
            }
        }

        /// <summary>
        /// Clearing the reference after `Destroy` makes repeated calls do nothing.
        /// </summary>
        private void DestroyLiveViewGameObject()
        {
            if (GameEntityView.GameObject != null)
            {
                Destroy(GameEntityView.GameObject);
                GameEntityView.GameObject = null;
            }
        }

        private void updateInfo()
        {
            if (_selectedEmployee != null)
            {
                // The assignment info is visible while the employee is working or assigned.
                AssignmentInfo.SetActive(_selectedEmployee.IsWorking || _selectedEmployee.IsAssigned);
                UpdateExperienceInfos(_selectedEmployee.Data.Experience);
                // A working employee with under one second left hides it again. For example, 0.5
                // seconds remaining hides it and 3 seconds keeps it.
                if (_selectedEmployee.IsWorking && AssignmentInfo.activeSelf)
                {
                    AssignmentInfo.SetActive(_selectedEmployee.CurrentAssignment.WorkingPlace
                                                              .WorkingPlaceData.CompletionTime.GetRemainingSeconds() >= 1);
                }
            }

            // The provider is created once and reused, binding each `SkillViewModel` to an
            // `ISkill` through the two delegates below.
            if (_SkillPageContentProvider == null)
            {
                _SkillPageContentProvider = new SwipeListContentProvider<SkillViewModel, ISkill>(SkillSwipeList) { UpdateDelegate = UpdateSkill, ResetDelegate = ResetSkill };
            }

            // This runs outside the null check above, so callers must have an employee selected.
            _SkillPageContentProvider.UpdateData(_selectedEmployee.Data.Skills);
            SkillSwipeList.UpdateDataProvider(_SkillPageContentProvider);
        }

        private void UpdateSkill(SkillViewModel vm, ISkill data, int index)
        {
            vm.Skill = data;
        }

        /// <summary>
        /// Clears the skill from a view model that the swipe list is recycling.
        /// </summary>
        private void ResetSkill(SkillViewModel vm, int index)
        {
            vm.Skill = null;
        }

        /// <summary>
        /// Equipment changes rebuild the clone whichever employee they concern. With no selection
        /// this only destroys the old clone.
        /// </summary>
        private void OnEquipmentEquipped(EquipmentEquippedMessage msg)
        {
            UpdateLiveViewGameObject();
        }

        private void OnEquipmentUnEquipped(EquipmentUnEquippedMessage msg)
        {
            UpdateLiveViewGameObject();
        }
    }
}
