/*
 * Builds the context menu for a family living place and the click handling that opens it. On Init
 * it splits the building's family into parents (the couple) and children, hands each list to its
 * own list provider, and fills in the icon, experience bonus and upgrade button. Every row gets a
 * cloned copy of the employee's entity and a camera to render it, cached per employee and spaced
 * along x by a static counter. HideAndDestroy destroys these clones and steps the counter back.
 * Init must run before the other methods, since they all read _buildingData.
 */
using System.Collections.Generic;
using GalsaNia.Assets.Scripts.Actors;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Upgrade;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.Family
{
	public class LivingPlaceContextMenu : ContextMenuBase
	{
		public ListConfig ListConfig;
		public ListConfig ParentListConfig;

		public Image BuildingIcon;
		public Text ExperienceBonus;

		public GameObject LivingPlaceView;
		public UpgradeView UpgradeView;
		public Button UpgradeButton;

		ListProvider<IEmployee, EmployeeViewModel> _employeeChildrenPageContentProvider;
		ListProvider<IEmployee, EmployeeViewModel> _employeeParentPageContentProvider;

		private const int EntityOffset = 10;
		/// <summary>
		/// Static, so shared by every instance of this menu. Each new clone is placed at _xPos,
		/// which then grows by EntityOffset (200, 210, 220…). HideAndDestroy subtracts the offset
		/// once per cached view, bringing it back to where it started.
		/// </summary>
		private static int _xPos = 200;

		private IEmployeeManager _employeeManager;
		private IEvoLevelProvider _evoManager;
		private Camera _cameraPrefab;
		/// <summary>
		/// Keyed by employee, so repeated UpdateEmployee calls for the same employee reuse one
		/// clone and camera instead of cloning again.
		/// </summary>
		private readonly Dictionary<IEmployee, UIGameEntityView> _gameEntityViews = new Dictionary<IEmployee, UIGameEntityView> ();
		private BuildingDataProvider _buildingData;

		/// <summary>
		/// Collects render textures, cameras, components and clones so they are all destroyed in
		/// one pass in HideAndDestroy.
		/// </summary>
		private List<UnityEngine.Object> _toBeDestroyed = new List<UnityEngine.Object> ();

		public override void Init()
		{
			base.Init();

			_employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
			_evoManager = ServiceLocator.Instance.GetService<IEvoLevelProvider> ();
			_cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
			_buildingData = _entity.GetModule<BuildingDataProvider> ();

			// The providers are created only once; later Init calls reuse them and just pass in
			// fresh data.
			if (_employeeChildrenPageContentProvider == null) {
				_employeeChildrenPageContentProvider = new ListProvider<IEmployee, EmployeeViewModel>(ListConfig) {
					UpdateDelegate = UpdateEmployee
				};
			}

			if (_employeeParentPageContentProvider == null) {
				_employeeParentPageContentProvider = new ListProvider<IEmployee, EmployeeViewModel>(ParentListConfig) {
					UpdateDelegate = UpdateEmployee
				};
			}

			List<IEmployee> children = new List<IEmployee> ();
			List<IEmployee> parents = new List<IEmployee> ();
			// Couple ids whose employee lookup returns null are skipped.
			foreach (var id in _buildingData.Data.FamilyInfo.Couple) {
				if (_employeeManager.GetEmployee((string)id) != null) {
					parents.Add (_employeeManager.GetEmployee (id.Value));
				}
			}
			// Any family employee not among the parents counts as a child. This lookup has no null
			// check, so an unknown id adds null, which UpdateEmployee logs as a warning.
			foreach (var id in _buildingData.Data.FamilyInfo.Employees) {
				if (!parents.Contains (_employeeManager.GetEmployee (id.Value))) {
					children.Add (_employeeManager.GetEmployee (id.Value));
				}
			}

			_employeeChildrenPageContentProvider.UpdateData(children);
			_employeeParentPageContentProvider.UpdateData(parents);

			BuildingIcon.sprite = VOConstructionPlan.GetIcon(_buildingData.Template.construction_plan_id, true);
			// Uses the stored ExperienceFactor when it is positive, otherwise the template's
			// bonus_factor; for example, 0.25 gives "25" followed by the localized text.
			ExperienceBonus.text = string.Format("{0} {1}", Mathf.RoundToInt(100 * (_buildingData.Data.ExperienceFactor > 0 ? _buildingData.Data.ExperienceFactor : _buildingData.Template.bonus_factor)), Loca.Get("living_place_xp_bonus_text"));
			if (_buildingData.Template.upgrades != null) {
				// The button shows only while there are more upgrade entries than the current
				// stage: 3 upgrades at stage 2 shows it, while stage 3 hides it.
				UpgradeButton.gameObject.SetActive (_buildingData.Template.upgrades.Count > _buildingData.UpgradeStage);
			} else {
				UpgradeButton.gameObject.SetActive (false);
			}
		}

		public void ShowUpgrade() {
			// A zero baby completion time makes the upgrade view show the Baby locked reason.
			var showLocked = _buildingData.Data.FamilyInfo.BabyCompletionTime.ToLong () == 0;

			UpgradeView.gameObject.SetActive(true);
			UpgradeView.SetShowOnlyOne(true);
			UpgradeView.BuildingId = _buildingData.Data.building_id;
			UpgradeView.SetModule(_buildingData.Owner.GetModule<UpgradeModule>());
			UpgradeView.SetLockedReason(showLocked ? UpgradeView.LockedReason.Baby : UpgradeView.LockedReason.None);
			UpgradeView.Refresh();
		}

		private void UpdateEmployee(EmployeeViewModel vm, IEmployee data)
		{
			// The row is activated and assigned before the null check, so a null employee still
			// leaves a visible row.
			vm.gameObject.SetActive(true);
			vm.Employee = data;

			if (data == null) {
				Debug.LogWarning ("Employee is null");
				return;
			}

			if (!_gameEntityViews.ContainsKey(data)) {
				vm.EntityView.Camera = EntityCloner.Clone(data.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);
				vm.EntityView.GameObject = EntityCloner.Clone(data.Id, _employeeManager.GetEmployeeEntity(data), new Vector3(_xPos, 100f, 0f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
				_gameEntityViews.Add (data, vm.EntityView);
				_xPos += EntityOffset;
				// The camera is enabled later through a coroutine rather than right away.
				StartCoroutine (EntityCloner.EnableCameraDelayed (vm.EntityView.Camera));
			} else {
				var ev = _gameEntityViews [data];
				vm.EntityView.Camera = ev.Camera;
				vm.EntityView.GameObject = ev.GameObject;
			}
		}

		public override void HideAndDestroy() {
			foreach (var ev in _gameEntityViews.Values) {
				if (ev.Camera != null) {
					_toBeDestroyed.Add (ev.Camera.targetTexture);
					_toBeDestroyed.Add (ev.Camera.gameObject);
					// The texture is detached and the references are nulled on the cached view
					// before the collected objects are destroyed.
					ev.Camera.targetTexture = null;
					ev.Camera = null;
				}

				if (ev.GameObject != null) {
					_toBeDestroyed.Add (ev.GameObject.GetComponent<HumanActorController>());
					_toBeDestroyed.Add (ev.GameObject.GetComponent<Animator>());
					_toBeDestroyed.Add (ev.GameObject.GetComponent<Renderer>());
					_toBeDestroyed.Add (ev.GameObject);
					ev.GameObject = null;
				}

				_xPos -= EntityOffset;
			}

			_toBeDestroyed.ForEach(Destroy);
			_toBeDestroyed.Clear();
			// Clearing the cache means the next UpdateEmployee for any employee clones a fresh
			// entity and camera.
			_gameEntityViews.Clear();
			base.HideAndDestroy();
		}

		public void OnShowUpgradeWindow() {
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(UpgradeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new UpgradeWindowAction(_buildingData, true)));
		}
	}

	public class LivingPlaceEntityModule : IGameEntityModule, IEntityClickedModule
	{
		public LivingPlaceEntityModule(BuildingDataProvider dataprovider) {
			_dataprovider = dataprovider;
		}

		public GalsaNia.Core.Game.Entities.GameEntity Owner { get; set; }

		public BuildingDataProvider _dataprovider { get; set; }

		/// <summary>
		/// True when the building lists no family employees.
		/// </summary>
		public bool AvoidContextMenuWhenHandled {
			get {
				return _dataprovider.Data.FamilyInfo.Employees.Count <= 0;
			}
		}

		public System.Type ContextMenu {
			get {
				return typeof(LivingPlaceContextMenu);
			}
		}

		/// <summary>
		/// Returns true for the player's own park whether or not the building is occupied, and
		/// false for any other park; the empty-hut popup is published only when the own-park
		/// building has no employees.
		/// </summary>
		public bool EntityClicked(bool ownPark) {
			if (ownPark) {
				if (_dataprovider.Data.FamilyInfo.Employees.Count <= 0) {
					ServiceLocator.Instance.GetService<IMessageBus>().Publish<ShowPopupMessage>(new ShowTextMessage(this, 
						Loca.Get("hut_empty_content"), 
						Loca.Get("hut_empty_title"),
						"buildings/" + _dataprovider.Data.building_id));
				}
				return true;
			}
			return false;
		}
	}

	public class LivingPlaceJobResultType : HasJobResultType {
		/// <summary>
		/// Occupied is registered once, through HasJobResultType.Add, when this class is
		/// initialized.
		/// </summary>
		public static HasJobResultType Occupied = HasJobResultType.Add();
	}
}
