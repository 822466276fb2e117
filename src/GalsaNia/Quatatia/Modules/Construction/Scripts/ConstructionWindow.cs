/*
 * Window that lists construction plans one category at a time and starts placement when an
 * unlocked plan is picked. registerServices resolves the services. Init chooses the starting
 * category and caches the player's own entities. LateInit syncs the category toggles, fills the
 * swipe list and scrolls to any preselected plan. The swipe list provider calls UpdatePlan and
 * ResetPlan to bind and unbind view models, and UpdatePlan checks the cached entities to mark
 * plans that are already built. Clicking a category refilters the list; clicking a plan closes the
 * window and hands control to a placement input mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Input;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Construction.Scripts
{
    public class ConstructionWindow : BaseWindow<ConstructionWindowAction>
    {
        public SwipeListConfig SwipeListConfig;
        public UnityEngine.UI.ToggleGroup CategoryToggleGroup;
		
        /// <summary>
        /// Created once in OnAwake; FilterByCategory replaces its data and re-registers it with
        /// SwipeListConfig.
        /// </summary>
        private SwipeListContentProvider<ConstructionPlanViewModel, IConstructionPlan> _pageContentProvider;

        private IConstructionManager _constructionManager;
        private IInputManager _inputManager;
        private IFactoryManager _factoryManager;
        /// <summary>
        /// Taken in Init from the own instance's entity manager; EntityBuilt scans it for every
        /// plan the list binds.
        /// </summary>
        private IEnumerable<GameEntity> _entities;
        private IInstanceManager _instanceManager;

        private readonly Dictionary<ConstructionPlanViewModel, UIGameEntityView> _gameEntityViews = new Dictionary<ConstructionPlanViewModel, UIGameEntityView>();

        /// <summary>
        /// Category shown now: set in Init, applied in LateInit, then changed by FilterByCategory.
        /// </summary>
        private ConstructionCategory _currentCategory;
		/// <summary>
		/// Plan named by the window action; when it is non-null, LateInit jumps to it and FindData
		/// matches against it.
		/// </summary>
		private IConstructionPlan _selectedPlan;

        /// <summary>
        /// True only while LateInit sets the toggles, so CategoryButtonClicked ignores the change
        /// events this raises.
        /// </summary>
        private bool _updateToggleGroup;

        public override void OnAwake()
        {
            base.OnAwake();
            // Keeps an existing provider and its delegates if OnAwake runs again.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<ConstructionPlanViewModel, IConstructionPlan>(
                    SwipeListConfig)
                {
                    UpdateDelegate = UpdatePlan,
                    ResetDelegate = ResetPlan
                };
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _constructionManager = _serviceLocator.GetService<IConstructionManager>();
            _inputManager = _serviceLocator.GetService<IInputManager>();
            _factoryManager = _serviceLocator.GetService<IFactoryManager>();
            _instanceManager = _serviceLocator.GetService<IInstanceManager>();
        }

        protected override void Init()
        {
            base.Init();

            _selectedPlan = null;
            // Precedence is the selected plan's category, then the action's category, then
            // Building when the window opens without an action.
            if (_windowAction != null)
            {
                _selectedPlan = _constructionManager.GetPlan(_windowAction.SelectedPlan);
                if (_selectedPlan != null)
                {
                    _currentCategory = _selectedPlan.Category;
                }
                else
                {
                    _currentCategory = _windowAction.Category;	
                }
            }
            else
            {
                _currentCategory = ConstructionCategory.Building;
            }
            _entities = _instanceManager.Own.EntityManager.GetEntities();
        }

        protected override void LateInit()
        {
            base.LateInit();

            var tutorialManager = _serviceLocator.GetService<ITutorialManager>();
            if (tutorialManager.InTutorial)
            {
                _bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
            }

            // Toggle selected tab without calling the callbacks
            _updateToggleGroup = true;
            // Hidden toggles are included, so the matching tab is set even when it is inactive.
            foreach (var toggle in CategoryToggleGroup.GetComponentsInChildren<UnityEngine.UI.Toggle>(true))
                toggle.isOn = toggle.GetComponent<CategoryComponent>().Category == _currentCategory;
            _updateToggleGroup = false;
			
            FilterByCategory(_currentCategory);

			if (_selectedPlan != null)
			{
				// Runs after FilterByCategory, so the list already holds the selected plan's
				// category, which Init took from that plan.
				_pageContentProvider.JumpToItem(FindData);
			}
        }

		public bool FindData(IConstructionPlan data)
		{ 
        	// Needs _selectedPlan to be non-null; LateInit calls JumpToItem only in that case.
        	return data.Id == (string)_selectedPlan.Id;
        }
        public void CategoryButtonClicked(CategoryComponent comp)
        {
            if (comp != null && !_updateToggleGroup)
                FilterByCategory(comp.Category);
        }

        public void FilterByCategory(ConstructionCategory category)
        {
            var plans = _constructionManager.ConstructionPlans.Where(plan => plan.Category == category).ToList();
            // Sorts by evolution level, then by construction time. For example, (level 2, 60),
            // (level 1, 300) and (level 1, 120) become (1, 120), (1, 300), (2, 60).
            plans.Sort(SortPlans);

            _pageContentProvider.UpdateData(plans);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            _currentCategory = category;
        }

        private int SortPlans(IConstructionPlan comp1, IConstructionPlan comp2)
        {
            if (comp1.EvolutionLevel == comp2.EvolutionLevel)
            {
                return comp1.ConstructionTime.CompareTo(comp2.ConstructionTime);
            }
            return comp1.EvolutionLevel.CompareTo(comp2.EvolutionLevel);
        }
	 
        private void UpdatePlan(ConstructionPlanViewModel vm, IConstructionPlan data, int index)
        {
            // A plan counts as built when any cached entity's template points to its id; IsBuilt
            // is set before Plan is assigned.
            vm.IsBuilt = EntityBuilt(data.Id);
            vm.Plan = data;
        }
	 
        private void ResetPlan(ConstructionPlanViewModel vm, int index)
        {
            // Clears the recycled item's render objects and plan so that it carries nothing over
            // into its next binding.
            vm.DestroyRenderObjects();
            vm.Plan = null;
        }
	 
        private bool EntityBuilt(string constructionPlanId)
        {
            foreach (var entity in _entities)
            {
				// Entities without a ParkObjectDataProvider are skipped.
				var dataProvider = entity.GetModule<ParkObjectDataProvider>();
				if (dataProvider != null && dataProvider.Template.construction_plan_id == constructionPlanId)
						return true;
			}
			return false;
        }

		GameEntity GetGameEntityForConstructionPlan(IConstructionPlan plan)
		{
			// Each call gets a fresh MongoId, a scale of 1 and no rotation.
			return _factoryManager.CreateNewEntityFromPlan(plan, new VOParkObject { id = MongoId.CreateNew(), Scale = 1f, Rotation = 0f});
		}
		
        public void OnPlanClicked(UnityEngine.GameObject go)
        {
            var binder = go.GetComponent<Binder>();
            var vm = binder.GetViewModel() as ConstructionPlanViewModel;
            // Locked or unbound items do nothing; otherwise the window closes first, then
            // placement mode starts for that plan.
            if(vm.Plan != null && vm.Plan.IsUnlocked())
            {
                OnCloseClicked();
				_inputManager.StartInputMode(new ConstructionPlanPlacementInputmode(vm.Plan, _factoryManager, false, false));
            }
        }
    }
}
