/*
 * Drives a building's research window, switching between a swipe list of the building's researches
 * and an upgrade panel. `Init` reads the building from the window action, sets the evo-level range
 * and picks the first research slot as the selected slot. It then calls `Refresh`, which chooses
 * the view through `Show`. `LateInit` sets the upgrade button and scrolls the list to a research
 * named by the window action or by the current story task. Slot clicks go through `OnSlotClicked`
 * to the finish, start and accelerate handlers, and most of them call `Refresh` again. Cancelling
 * is a two-step flow that keeps the clicked object until the confirmation popup calls back.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Items.Production.Payment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Praying;
using GalsaNia.Quatatia.Modules.Research.Commands;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.DataBinding;

namespace GalsaNia.Quatatia.Modules.Research.Scripts
{
  public class ResearchWindow : BaseWindow<ResearchWindowAction>
  {
    public SwipeListConfig SwipeListConfig;
    public Text BuildingName;
    public Text EvoLevelLabel;
    public Button UpgradeButton;

    public UpgradeView UpgradeView;
    public GameObject ResearchView;

    /// <summary>
    /// `Init` overwrites all three levels from the research manager, and `IncreaseEvoLevel` and
    /// `DecreaseEvoLevel` keep `_currentEvoLevel` between `_minEvoLevel` and `_maxEvoLevel`.
    /// </summary>
    private int _currentEvoLevel = 1;
    private int _maxEvoLevel = 1;
    private int _minEvoLevel = 1;
    /// <summary>
    /// Fills pooled `ResearchSlotViewModel` items from the `IResearch` list through
    /// `UpdateResearch`, and clears them through `ResetResearch`.
    /// </summary>
    private SwipeListContentProvider<ResearchSlotViewModel, IResearch> _pageContentProvider;

    private IEnumerable<IResearch> _researches;

    private IResearchManager _manager;

    private ILocalization _loca;

    private IProductManager _productManager;

    private IPaymentManager _paymentManager;

    private BuildingDataProvider _buildingData;

    private IEnumerable<IResearchSlot> _slots;

    /// <summary>
    /// Research id that `FindPage` compares against when `LateInit` jumps the list to a story-task
    /// target.
    /// </summary>
    private string _preselectedItemId;

    /// <summary>
    /// Holds the object whose cancel was clicked so that `OnCancelConfirmed` can use it after the
    /// popup closes.
    /// </summary>
    private GameObject _cancelGo;

    /// <summary>
    /// Set in `Init` to the building's first research slot, or null if it has none. The start and
    /// cancel handlers act on this slot, not on the clicked item's slot.
    /// </summary>
    private VOResearchSlot _selectedSlot;

    public override void OnAwake()
    {
      base.OnAwake();

      // The provider is created only once, so awakening the window again reuses the same list
      // binding.
      if (_pageContentProvider == null)
        _pageContentProvider = new SwipeListContentProvider<ResearchSlotViewModel, IResearch>(SwipeListConfig)
        {
          UpdateDelegate = UpdateResearch,
          ResetDelegate = ResetResearch
        };
    }

    protected override void Init()
    {
      base.Init();

      // Requires `_manager`, which `registerServices` assigns, to be set before `Init` runs. The
      // building template id is cast to string for the lookup.
      _maxEvoLevel = _manager.GetMaxEvoLevelForBuilding((string)_windowAction.BuildingData.Template.id);
      _minEvoLevel = _manager.GetMinEvoLevelForBuilding((string)_windowAction.BuildingData.Template.id);

      // The window opens at the lowest evo level of the building.
      _currentEvoLevel = _minEvoLevel;

      // Localization key is "building_" + template id + "_name".
      if(BuildingName != null)
        BuildingName.text = Loca.Get("building_" + _windowAction.BuildingData.Template.id + "_name");
        

      _buildingData = _windowAction.BuildingData;

      _selectedSlot = _windowAction.BuildingData.Data.research_slots.FirstOrDefault();

      Refresh(_windowAction.WindowState);
    }

    protected override void LateInit()
    {
      base.LateInit();

	  // Hides the upgrade button while the building's upgrade module is active, and shows it in
	  // every other case, including when the building has no upgrade module.
	  if (_windowAction.BuildingData.Owner.HasModule<UpgradeModule>() &&
          _windowAction.BuildingData.Owner.GetModule<UpgradeModule>().Active)
      {
        UpgradeButton.gameObject.SetActive(false);
      }
      else
        UpgradeButton.gameObject.SetActive(true);

      // An explicit research id from the window action takes priority, and the story-task
      // preselection below is skipped.
      if (!string.IsNullOrEmpty(_windowAction.ResearchId))
      {
        _pageContentProvider.JumpToItem(FindData);
        return;
      }

      // Story tasks are sorted by template order, so the first active unfinished one is the
      // earliest open task.
      var storyTasks = _serviceLocator.GetService<IStoryTaskManager>().GetUserStoryTasks().OrderBy(e => e.TaskTemplate.Order);
      var activeTask = storyTasks.FirstOrDefault(each => each.Active && !each.IsFinished);
      if (activeTask != null && activeTask.Tasks != null)
      {
        // If the task has child tasks, the first active unfinished child of type research, build
        // or upgrade replaces it. When no child matches, `activeTask` becomes null and nothing is
        // preselected.
        var childTask = activeTask.Tasks.FirstOrDefault(each => each.Active && !each.IsFinished && (each.TaskTemplate.Type == "research" || each.TaskTemplate.Type == "build" || each.TaskTemplate.Type == "upgrade"));
        activeTask = childTask;
      }
      if (activeTask != null)
      {
        if (activeTask.TaskTemplate.Type == "research")
        {
          // In the upgrade state the research list is not shown, so no jump is made.
          if (_windowAction.WindowState == ResearchWindowState.Upgrade)
            return;

          _preselectedItemId = activeTask.TaskTemplate.Params["research_id"];
          _pageContentProvider.JumpToItem(FindPage);
        }
        else if (activeTask.TaskTemplate.Type == "build")
        {
          if (_windowAction.WindowState == ResearchWindowState.Upgrade)
            return;

          // A build task is mapped from its object_id to a construction plan. The list then jumps
          // to the first required research for that plan that is not finished yet, if there is
          // one.
          var planId = _serviceLocator.GetService<IFactoryManager>().GetPlanIdForTemplateId(activeTask.TaskTemplate.Params["object_id"]);
          var plan = _serviceLocator.GetService<IConstructionManager>().GetPlan(planId);
          var researches = _manager.GetRequiredResearchesForConstruction(plan.Id.Value);
          var availableResearch = researches.FirstOrDefault(research => !_manager.IsResearchFinished(research.Id));
          if (availableResearch != null)
          {
            _preselectedItemId = availableResearch.Id.Value;
            _pageContentProvider.JumpToItem(FindPage);
          }
        }
        else if (activeTask.TaskTemplate.Type == "upgrade")
        {
        }
      }
    }

    private bool FindPage(IResearch research)
    {
      return research.Id == _preselectedItemId;
    }

    private bool FindData(IResearch research)
    {
      return research.Id == _windowAction.ResearchId;
    }

    public void Refresh(ResearchWindowState requestedState = ResearchWindowState.Research)
    {
      // Shows the upgrade view when the building has an upgrade module and either an upgrade is
      // running or the upgrade state was requested. Otherwise the research list is rebuilt before
      // it is shown.
      if (_buildingData.Owner.GetModule<UpgradeModule>() != null &&
          (_buildingData.Owner.GetModule<UpgradeModule>().GetCurrentUpgrade() != null ||
          requestedState == ResearchWindowState.Upgrade)
         )
        Show(ResearchWindowState.Upgrade);
      else
      {
        PopulateResearches();
        Show(ResearchWindowState.Research);
      }
    }

    protected override void registerServices()
    {
      base.registerServices();

      _manager = _serviceLocator.GetService<IResearchManager>();
      _productManager = _serviceLocator.GetService<IProductManager>();
      _loca = _serviceLocator.GetService<ILocalization>();
      _paymentManager = _serviceLocator.GetService<IPaymentManager>();
    }

    private void PopulateResearches()
    {
      // `_slots` is taken again on every populate, so view models always get the building's
      // current slot list.
      _slots = _windowAction.BuildingData.Data.research_slots.Cast<IResearchSlot>();
      _researches = _manager.GetResearchesForBuilding((string)_windowAction.BuildingData.Template.id);
      // Copies the researches into a concrete list before they are handed to the provider and the
      // swipe list config.
      var researches = new List<IResearch>();
      foreach (var research in _researches)
        researches.Add(research);

      _pageContentProvider.UpdateData(researches);

      SwipeListConfig.UpdateDataProvider(_pageContentProvider);
    }

    public void OnResearchFinished(GameObject go)
    {
      var vm = go.GetComponent<Binder>().GetViewModel();
      var researchVm = vm as ResearchSlotViewModel;
      foreach (var slot in _slots)
      {
        // A slot is finished only when it holds the clicked research and its completion time has
        // passed (remaining seconds ≤ 0). The loop stops after the first such slot because
        // `Refresh` rebuilds `_slots`.
        if (slot.Research == researchVm.Research && slot.CompletionTime != null && slot.CompletionTime.GetRemainingSeconds() <= 0)
        {
          _windowAction.BuildingData.Owner.GetModule<ResearchEntityModule>().Finish((string)slot.Id);
          Refresh(ResearchWindowState.Research);
          break;
        }
      }
    }

    public void OnStartResearch(GameObject go)
    {
      var vm = go.GetComponent<Binder>().GetViewModel();
      var researchVm = vm as ResearchSlotViewModel;

      // The plan command uses the selected slot, not the slot of the clicked item. The research
      // starts right away only if the manager reports no missing products for it.
      var planResearchCommand = new PlanResearchCommand(_selectedSlot, researchVm.Research, _windowAction.BuildingData.Owner);
      planResearchCommand.Execute();

      var missingProds = _manager.GetMissingProducts(_selectedSlot.Research);
      if (missingProds.Count() == 0)
      {
        _manager.StartResearch(_selectedSlot, _windowAction.BuildingData.Owner);
      }
      // The window closes whether or not the research started.
      OnCloseClicked();
    }

    public void OnCancelResearch(GameObject go)
    {
      _cancelGo = go;
      // Shows a confirmation popup with a single OK button that calls `OnCancelConfirmed`.
      _bus.Publish(new ShowTextMessage(this, Loca.Get("popup_cancel_research_content"),
          Loca.Get("popup_cancel_research_title"),
          string.Empty,
          new[] { new NotificationButton(Loca.Get("alert_button_ok"), OnCancelConfirmed) },
          false));
    }

    private void OnCancelConfirmed(INotification not)
    {
      var vm = _cancelGo.GetComponent<Binder>().GetViewModel();
      var researchVm = vm as ResearchSlotViewModel;
      // Cancels only when the selected slot holds a research that is started or planned. In any
      // other case the confirmation does nothing.
      if(_selectedSlot.Research != null && (_selectedSlot.Started || _selectedSlot.Planned))
      {
        var cmd = new CancelResearchCommand(_selectedSlot, _windowAction.BuildingData.Owner);
        cmd.Execute();
        Refresh(ResearchWindowState.Research);
      }
    }

    public void OnAccelerateProduction(GameObject go)
    {
      var vm = go.GetComponent<Binder>().GetViewModel();
      var researchVm = vm as ResearchSlotViewModel;
      // Every slot that holds the clicked research has its planned flag cleared. A payment request
      // that finishes the research is sent only for slots that have started, and its price comes
      // from the "finish_research_base" buy option.
      foreach(var slot in _slots)
      {
        if(slot.Research == researchVm.Research)
        {
          slot.Planned = false;
          if (slot.Started)
          {
            var accelRequest = new FinishResearchRequest(slot.GetAcceleratePrice(_paymentManager.GetBuyOption("finish_research_base")), slot);
            _paymentManager.ExecuteRequest(accelRequest);
            Refresh(ResearchWindowState.Research);
          }
        }
      }
    }

    public void OnSlotClicked(GameObject go)
    {
      var vm = go.GetComponent<Binder>().GetViewModel();
      var researchVm = vm as ResearchSlotViewModel;


      // States other than `Finished`, `Startable` and `Researching` are ignored. `Startable` also
      // needs a research to be assigned.
      switch (researchVm.SlotState)
      {
      case ResearchSlotState.Finished:
        OnResearchFinished(go);
        break;

      case ResearchSlotState.Startable:
        if (researchVm.Research != null)
          OnStartResearch(go);
        break;

      case ResearchSlotState.Researching:
        OnAccelerateProduction(go);
        break;
      }
    }

    public void OnToggleUpgradeWindow()
    {
      // Switches to the upgrade view only when it is hidden and the building has an upgrade
      // module. The explicit `Show` after `Refresh` makes the research view the result even when
      // `Refresh` picked the upgrade view because an upgrade is running.
      if (!UpgradeView.gameObject.activeInHierarchy && _windowAction.BuildingData.Owner.HasModule<UpgradeModule>())
        Show(ResearchWindowState.Upgrade);
      else
      {
        Refresh(ResearchWindowState.Research);
        Show(ResearchWindowState.Research);
      }
    }

    private void Show(ResearchWindowState windowState)
    {
      // The upgrade is locked while any slot is started or planned, or while the praying module is
      // active.
      bool researching = _windowAction.BuildingData.Data.research_slots.Any(slot => slot.Started || slot.Planned);
      bool praying = _windowAction.BuildingData.Owner.GetModule<PrayingModule>().Active;

      switch (windowState)
      {
      case ResearchWindowState.Research:
        // The list is populated on demand if `Refresh` went straight to the upgrade view earlier.
        if (_researches == null)
        {
          PopulateResearches();
        }

        ResearchView.SetActive(true);
        UpgradeView.gameObject.SetActive(false);
          // The upgrade panel is refreshed even though it stays hidden, but only when nothing
          // blocks an upgrade.
          if(!researching &&!praying)
              ShowUpgradeableEffect();
        break;

      case ResearchWindowState.Upgrade:
        ResearchView.SetActive(false);
        UpgradeView.gameObject.SetActive(true);

        UpgradeView.BuildingId = _windowAction.BuildingData.Data.building_id;
        // Gives the upgrade view the reason it is locked, if any, before its module is set and it
        // is redrawn.
        UpgradeView.SetLockedReason(_GetUpgradeLockedReason(researching, praying));
        UpgradeView.SetModule(_windowAction.BuildingData.Owner.GetModule<UpgradeModule>());
        UpgradeView.Refresh();
        break;
      }
    }
    
    private UpgradeView.LockedReason _GetUpgradeLockedReason(bool researching, bool praying)
    {
      // Research wins over praying, so a building doing both reports `Research`.
      if (researching)
        return UpgradeView.LockedReason.Research;
      if (praying)
        return UpgradeView.LockedReason.Pray;
      return UpgradeView.LockedReason.None;
    }

    /// <summary>
    /// Binds a recycled view model to a research, giving it the owning entity and the shared slot
    /// list so it can find its own slot.
    /// </summary>
    private void UpdateResearch(ResearchSlotViewModel vm, IResearch data, int index)
    {
      vm.Owner = _buildingData.Owner;
      vm.Research = data;
      vm.Slots = _slots;
    }

    /// <summary>
    /// Clears the references when the swipe list recycles the item.
    /// </summary>
    private void ResetResearch(ResearchSlotViewModel vm, int index)
    {
      vm.Owner = null;
      vm.Research = null;
      vm.Slots = null;
    }

    public void IncreaseEvoLevel()
    {
      // Example: with min 1 and max 3, a call at level 3 leaves the level at 3 and skips the
      // refresh.
      if (_currentEvoLevel < _maxEvoLevel)
      {
        _currentEvoLevel++;
        Refresh(ResearchWindowState.Research);
      }
    }

    public void DecreaseEvoLevel()
    {
      if (_currentEvoLevel > _minEvoLevel)
      {
        _currentEvoLevel--;
        Refresh(ResearchWindowState.Research);
      }
    }

    public void ShowUpgradeableEffect()
    {
          // Gives the upgrade view the current upgrade module and redraws it.
          var upgradeModule = _windowAction.BuildingData.Owner.GetModule<UpgradeModule>();
          UpgradeView.SetModule(upgradeModule);
          UpgradeView.Refresh();
    }
  }
}
