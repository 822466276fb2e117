/*
 * Binds one IEmployee to a slot view. Setting Employee runs Refresh, which switches between
 * placeholder and active slot, writes name and level, and sets the working icons. Refresh then
 * fills two paged lists, one with equipped inventory slots and one with skills that have a level
 * or a buff. Update writes the remaining assignment time every frame. The lifetime countdown
 * combines two clocks: each sim tick reloads the age at which the current phase ends and resets a
 * seconds counter. A one-second timer then advances that counter and recomputes the text between
 * sim ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Skills.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts {
    public class EmployeeViewModel : ViewModelBehavior, IViewModel {

        public Text Name;
        public UIGameEntityView EntityView;
        public Text Level;
        public Image WorkingImage;
        public Image FinishedWorkingImage;
        public Image NoWorkImage;
        public Text AssignmentTime;
        public Text EmployeeLifeTime;
        public Image EmployeeLifePhaseImage;
        public GameObject Placeholder;
        public GameObject ActiveSlot;
        /// <summary>
        /// Seconds since the last sim tick. Resetting it on each tick re-syncs the countdown with
        /// the employee's age.
        /// </summary>
        private int _internalSecondTimer;
        private IGameConstants _constants;
        /// <summary>
        /// The age at which the next life phase starts, or the maximum lifespan in the last phase.
        /// </summary>
        private float _lifePhaseTime;

        public PagedListConfig InventoryPagedListConfig;
        private PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel> _inventoryContentProvider;

        public PagedListConfig SkillPagedListConfig;
        private PagedListProvider<ISkill, SkillViewModel> _skillContentProvider;

        private IEmployee _employee;

        /// <summary>
        /// The setter runs Refresh on every assignment, even when the value is unchanged.
        /// </summary>
        public IEmployee Employee {
            get { return _employee; }
            set {
                _employee = value;
                Refresh();
            }
        }

        /// <summary>
        /// Starts the one-second timer that drives OnTimerTick, and fetches the constants that
        /// SetEmployeeLifePhaseTime reads.
        /// </summary>
        protected override void Init() {
            base.Init();
            _bus.Subscribe<SimTickMessage>(OnSimTickRecived);

            StartTimer(1f);
            _constants = ServiceLocator.Instance.GetService<IGameConstants>();
        }

        /// <summary>
        /// The phase end must be loaded first because SetEmployeeLifeTime reads _lifePhaseTime.
        /// </summary>
        protected override void LateInit() {
            base.LateInit();
            SetEmployeeLifePhaseTime();
            SetEmployeeLifeTime();
        }

        /// <summary>
        /// A remaining time of 0 shows empty text, so an employee with no assignment or a finished
        /// one shows nothing.
        /// </summary>
        public void Update() {
            if (AssignmentTime != null) {
                long remainingSeconds = 0L;
                if (_employee != null && _employee.AssignedWorkingPlace != null) {
                    remainingSeconds = _employee.AssignedWorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds();
                }
                AssignmentTime.text = remainingSeconds != 0L ? DateUtils.timeSpanString(remainingSeconds) : string.Empty;
            }
        }

        /// <summary>
        /// When both slot objects are assigned, a null employee shows the placeholder. Without them
        /// a null employee just returns and the previous texts stay. Past this check Employee is
        /// non-null.
        /// </summary>
        private void Refresh() {
            if (ActiveSlot != null && Placeholder != null) {
                if (Employee == null) {
                    Placeholder.SetActive(true);
                    ActiveSlot.SetActive(false);
                    return;
                }

                ActiveSlot.SetActive(true);
                Placeholder.SetActive(false);
            } else {
                if (Employee == null) {
                    return;
                }
            }

            Name.text = Employee.Name.Translation;
            Level.text = Employee.Experience.Level.ToString();

            if (WorkingImage != null) {
                // The working icon needs time left on the assignment. Its sprite comes from the
                // workplace's first icon, or an empty name when there is none.
                if (Employee.IsWorking && Employee.AssignedWorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 0) {
                    string icon = Employee.AssignedWorkingPlace.GetIcons().FirstOrDefault() ?? string.Empty;
                    WorkingImage.gameObject.SetActiveWithCheck(true);
                    WorkingImage.sprite = IconUtils.GetIcon(icon);
                } else {
                    WorkingImage.gameObject.SetActiveWithCheck(false);
                }
            }
            if (FinishedWorkingImage != null) {
                // Shown while working once no time is left, so it never overlaps the working icon;
                // NoWorkImage covers the not-working case.
                FinishedWorkingImage.gameObject.SetActive(Employee.IsWorking && Employee.AssignedWorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() <= 0);
            }
            if (NoWorkImage != null) {
                NoWorkImage.gameObject.SetActive(!Employee.IsWorking);
            }

            RefreshInventory();
            RefreshSkills();
        }

        /// <summary>
        /// The provider is built lazily once and keeps its delegates. Only slots that hold
        /// equipment are passed to it.
        /// </summary>
        private void RefreshInventory() {
            if (InventoryPagedListConfig != null) {
                if (_inventoryContentProvider == null) {
                    _inventoryContentProvider = new PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel>(InventoryPagedListConfig) {
                        UpdateDelegate = UpdateInventorySlot,
                        ResetDelegate = ResetInventorySlot
                    };
                }

                var slots = new List<IEmployeeInventorySlot>();
                foreach (IEmployeeInventorySlot slot in Employee.Inventory.Slots) {
                    if (slot.Equipment != null) {
                        slots.Add(slot);
                    }
                }

                _inventoryContentProvider.UpdateData(slots, false);
            }
        }

        private void UpdateInventorySlot(InventorySlotViewModel vm, IEmployeeInventorySlot data) {
            vm.Slot = data;
        }

        private void ResetInventorySlot(InventorySlotViewModel vm) {
            vm.Slot = null;
        }

        private void RefreshSkills() {
            if (SkillPagedListConfig != null) {
                if (_skillContentProvider == null) {
                    _skillContentProvider = new PagedListProvider<ISkill, SkillViewModel>(SkillPagedListConfig) {
                        UpdateDelegate = UpdateSkill,
                        ResetDelegate = ResetSkill
                    };
                }

                // A skill qualifies by level or buff. For example, a skill at level 0 with a buff
                // of 1 is still listed.
                _skillContentProvider.UpdateData(Employee.Skills.Where(s => s.Level > 0 || s.LevelBuff > 0), false);
            }
        }

        private void UpdateSkill(SkillViewModel vm, ISkill data) {
            vm.Skill = data;
        }

        private void ResetSkill(SkillViewModel vm) {
            vm.Skill = null;
        }

        /// <summary>
        /// Resolves the entity through the employee manager and publishes a FocusMessage for its
        /// cell.
        /// </summary>
        public void FocusEmployee() {
            GameEntity employee = ServiceLocator.Instance.GetService<IEmployeeManager>().GetEmployeeEntity(Employee);
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new FocusMessage(employee.Spatial.Cell, this));
        }

        public void OnSimTickRecived(SimTickMessage msg) {
            _internalSecondTimer = 0;
            SetEmployeeLifePhaseTime();
        }

        public void SetEmployeeLifeTime() {
            if (_employee != null && EmployeeLifeTime != null) {
                // Remaining seconds are the phase end minus age minus the seconds since the last
                // sim tick. For example, 1000 − 900 − 30 gives 70. The float values are truncated
                // to int first.
                var deltaTime = new GalsaNia.Quatatia.Park.DeltaTime((int) _lifePhaseTime - (int) _employee.Age - _internalSecondTimer);
                EmployeeLifeTime.text = DateUtils.timeSpanString(deltaTime.GetRemainingSeconds());
            }
        }

        public void SetEmployeeLifePhaseTime() {
            if (_employee != null) {
                // LifePhase + 1 picks the next phase. For example, phase 2 reads
                // "employee_life_phase_3_start", and phase 4 or above falls back to
                // "employee_max_lifespan".
                int lifePhase = (int) _employee.LifePhase + 1;

                if (lifePhase < 5) {
                    _lifePhaseTime = _constants.GetNumber("employee_life_phase_" + lifePhase + "_start");
                } else {
                    _lifePhaseTime = _constants.GetNumber("employee_max_lifespan");
                }

                if (EmployeeLifePhaseImage != null) {
                    // The sprite path uses the current phase, not the next one.
                    EmployeeLifePhaseImage.sprite = Resources.Load<Sprite>("Sprites/Icons/family/Lifephase" + (_employee.LifePhase));
                }
            }
        }

        /// <summary>
        /// Runs once per second from the timer started in Init.
        /// </summary>
        protected override void OnTimerTick() {
            base.OnTimerTick();
            _internalSecondTimer++;
            SetEmployeeLifeTime();
        }
    }
}
