/*
 * Shows all employees in a swipe list. Each visible view model gets a render camera and a cloned
 * employee entity, cached per employee so swiping back reuses them instead of cloning again.
 * Clones are spaced along X through a static position counter. DeInit destroys every cached and
 * bound camera, render texture and clone, and resets the counter. Picking an employee focuses the
 * camera on it, marks it Selected if it is idle, and closes the window.
 */
using System.Collections.Generic;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts {
    public class EmployeeWindow : BaseWindow {
        /// <summary>
        /// Gap along X between consecutive clones, so their cameras do not see each other's clones.
        /// </summary>
        private const int EntityOffset = 10;

        public SwipeListConfig SwipeListConfig;
        public Text PopulationLimit;

        private SwipeListContentProvider<EmployeeViewModel, IEmployee> _pageContentProvider;
        private IEmployeeManager _employeeManager;
        private IEvoLevelProvider _evoLevelProvider;
        /// <summary>
        /// Static, so shared by every window instance. It holds the X position for the next clone
        /// and is reset to 0 in DeInit.
        /// </summary>
        private static int _xPos;
        /// <summary>
        /// Keyed by employee so each employee is cloned at most once per opening.
        /// </summary>
        private readonly Dictionary<IEmployee, GameEntityViewConfig> _gameEntityViews = new Dictionary<IEmployee, GameEntityViewConfig>();
        private Camera _cameraPrefab;

        /// <summary>
        /// The data provider this window marked Selected last. Its flag is cleared on the next
        /// pick.
        /// </summary>
        private EmployeeDataProvider _selectedEmployee;

        protected override void registerServices() {
            base.registerServices();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            _evoLevelProvider = _serviceLocator.GetService<IEvoLevelProvider>();
        }

        public override void OnAwake() {
            base.OnAwake();

            // The provider is built here once and used in Init, so OnAwake must run before Init.
            if (_pageContentProvider == null) {
                _pageContentProvider = new SwipeListContentProvider<EmployeeViewModel, IEmployee>(SwipeListConfig) {
                    UpdateDelegate = UpdateEmployee,
                    ResetDelegate = ResetEmployee
                };
            }
        }

        protected override void Init() {
            base.Init();

            // Loaded before UpdateData because UpdateEmployee clones this prefab for each new
            // employee.
            _cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
            _pageContentProvider.UpdateData(_employeeManager.GetEmployees());
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            // Shows current population over the evo level's limit, for example "7 / 10".
            PopulationLimit.text = _employeeManager.GetCurrentPopulation() + " / " + _evoLevelProvider.EvoLevel.PopulationLimit;
        }

        /// <summary>
        /// The first time an employee is bound, it clones a camera and the entity at (_xPos, 100,
        /// 0) turned 180 degrees, caches both, enables the camera through a coroutine and advances
        /// _xPos. The third new employee therefore lands at X 20. Later binds reuse the cached
        /// pair.
        /// </summary>
        private void UpdateEmployee(EmployeeViewModel vm, IEmployee data, int index) {
            vm.Employee = data;
            if (!_gameEntityViews.ContainsKey(data)) {
                vm.EntityView.Camera = EntityCloner.Clone(data.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);
                vm.EntityView.GameObject = EntityCloner.Clone(data.Id, _employeeManager.GetEmployeeEntity(data), new Vector3(_xPos, 100, 0), Quaternion.Euler(new Vector3(0, 180, 0)));
                _gameEntityViews.Add(data, new GameEntityViewConfig {Camera = vm.EntityView.Camera, GameObject = vm.EntityView.GameObject});

                StartCoroutine(EntityCloner.EnableCameraDelayed(vm.EntityView.Camera));

                _xPos += EntityOffset;
            } else {
                GameEntityViewConfig cachedView = _gameEntityViews[data];
                vm.EntityView.Camera = cachedView.Camera;
                vm.EntityView.GameObject = cachedView.GameObject;
            }
        }

        /// <summary>
        /// Destroys the render textures and objects of every cached view, then whatever is still
        /// bound to the list's view models.
        /// </summary>
        protected override void DeInit() {
            foreach (GameEntityViewConfig cachedView in _gameEntityViews.Values) {
                if (cachedView.Camera != null) {
                    Destroy(cachedView.Camera.targetTexture);
                    Destroy(cachedView.Camera.gameObject);
                }
                if (cachedView.GameObject != null) {
                    Destroy(cachedView.GameObject);
                }
            }
            _gameEntityViews.Clear();

            foreach (EmployeeViewModel vm in _pageContentProvider.GetComponents()) {
                _xPos -= EntityOffset;
                if (vm.EntityView.Camera != null) {
                    Destroy(vm.EntityView.Camera.targetTexture);
                    Destroy(vm.EntityView.Camera.gameObject);
                    vm.EntityView.Camera = null;
                }
                if (vm.EntityView.GameObject != null) {
                    Destroy(vm.EntityView.GameObject);
                    vm.EntityView.GameObject = null;
                }
            }
            // Reset so the next opening places clones from the origin again.
            _xPos = 0;
            _gameEntityViews.Clear();

            base.DeInit();
        }

        /// <summary>
        /// Only unbinds the references; the cached camera and clone stay alive until DeInit.
        /// </summary>
        private void ResetEmployee(EmployeeViewModel vm, int index) {
            vm.Employee = null;
            vm.EntityView.Camera = null;
            vm.EntityView.GameObject = null;
        }

        /// <summary>
        /// Finds the view model above the clicked object. If the employee has an entity, it clears
        /// the previous selection and focuses the camera. The employee is marked Selected only when
        /// not walking to an assignment and not working. The window closes in every case where the
        /// entity exists.
        /// </summary>
        public void EmployeeSelected(GameObject source) {
            EmployeeViewModel vm = source.GetComponentInParent<EmployeeViewModel>();
            GameEntity entity = _employeeManager.GetEmployeeEntity(vm.Employee);
            if (entity != null) {
                EmployeeDataProvider dataProvider = entity.GetModule<EmployeeDataProvider>();

                if (_selectedEmployee != null) {
                    _selectedEmployee.Selected = false;
                }

                _bus.Publish<FocusMessage>(new FocusMessage(entity.Spatial.Cell, this));
                if (!dataProvider.WalkingToAssignment && !vm.Employee.IsWorking) {
                    dataProvider.Selected = true;
                    _selectedEmployee = dataProvider;
                }
                OnCloseClicked();
            }
        }
    }
}
