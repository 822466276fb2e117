/*
 * Presents one research entry: its name, icon and description, the needed products with the user's
 * current counts, the prerequisite names, and a derived ResearchSlotState. That state decides
 * which overlay, buttons and status text appear. Assigning Research, Slots or CurrentResearches
 * redraws the entry, and it stays hidden until Owner, Slots and Research are all set. Because the
 * Owner setter does not redraw, Owner must be assigned before the last of the other two. Two paged
 * list providers built in OnAwake fill the product and prerequisite lists through the Update and
 * Reset delegates at the end, and a timer started in Init re-evaluates state and texts only while
 * a slot for this research carries a completion time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Praying;
using GalsaNia.Quatatia.Modules.Research.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Research {
    public class ResearchSlotViewModel : ViewModelBehavior {

        /// <summary>
        /// Written only by UpdateSlotState and read by UpdateInfos and GetLockedInfo, so it is only
        /// as fresh as the last state update.
        /// </summary>
        private ResearchSlotState _slotState;
        private IEnumerable<IResearchSlot> _slots;
        private IEnumerable<IResearch> _currentResearches;

        public Text TimeLabel;
        public Text TitleLabel;
        public Text DescriptionLabel;
        public Transform IsBuiltWidget;
        public Transform IsLocked;
        public Text LockedInfo;
        public Button CancelResearch;
        public Button CheatButton;
        public Button StartButton;
        public Selectable SlotButton;
        public Image OverlayImage;
        public Image ResearchIcon;
        public Image TimeIcon;

        public GameObject NeededFoodPrefab;

        public GameObject FinishedCheckMark;

        protected IProductManager _productManager;
        protected IResearchManager _researchManager;

        public PagedListConfig FromProductsList;
        private PagedListProvider<ProductUserCount, ProductQuantity> _fromProductsContentProvider;

        public PagedListConfig ResearchPrerequisitesList;
        private PagedListProvider<String, ResearchPrerequisite> _researchPrerequisitesContentProvider;

        private NeededFoodRessource _neededFood;

        private IResearch _research;

        public GameEntity Owner { get; set; }

        public string ResearchId
        {
            // Empty string when no research is assigned.
            get { return Research != null ? Research.Id.Value : String.Empty; }
        }

        public override void OnAwake() {
            base.OnAwake();

            // The null checks keep an existing provider, so a repeated OnAwake does not rebuild
            // the lists.
            if (_fromProductsContentProvider == null) {
                _fromProductsContentProvider = new PagedListProvider<ProductUserCount, ProductQuantity>(FromProductsList) {
                    UpdateDelegate = UpdateProduct,
                    ResetDelegate = ResetProduct
                };
            }

            if (_researchPrerequisitesContentProvider == null) {
                _researchPrerequisitesContentProvider = new PagedListProvider<String, ResearchPrerequisite>(ResearchPrerequisitesList) {
                    UpdateDelegate = UpdatePrerequisite,
                    ResetDelegate = ResetPrerequisite
                };
            }
        }

        public IEnumerable<IResearch> CurrentResearches
        {
            get { return _currentResearches; }
            set
            {
                _currentResearches = value;
                Refresh();
            }
        }

        public IResearch Research
        {
            get { return _research; }
            set
            {
                _research = value;
                Refresh();
            }
        }
            

        public IEnumerable<IResearchSlot> Slots
        {
            get { return _slots; }
            set
            {
                // Stored before CurrentResearches is assigned, because the redraw that setter
                // triggers reads Slots.
                _slots = value;
                if (value != null) {
                    // Only slots holding a research contribute. Handing the list to
                    // CurrentResearches performs the redraw, so assigning Slots redraws once.
                    var slots = value.Where(each => each.Research != null);
                    List<IResearch> researches = new List<IResearch>();
                    foreach (var each in slots) {
                        if (each.Research != null) {
                            researches.Add(each.Research);
                        }
                    }
                    CurrentResearches = researches;
                } else {
                    CurrentResearches = null;
                }
            }
        }
            
        public ResearchSlotState SlotState
        {
            get { return _slotState; }
        }

        protected override void Init() {
            base.Init();
            // Starts the periodic timer whose ticks reach OnTimerTick.
            StartTimer(1.0f);
        }

        protected override void registerServices() {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _researchManager = _serviceLocator.GetService<IResearchManager>();
        }

        bool isOtherResearchRunning() {
            // True when any slot holding a different research is started or merely planned, so a
            // planned but unstarted other research also blocks this one.
            return _slots.Any(each => each.Research != Research && (each.Started || each.Planned));
        }

        bool isPrayingRunning() {
            // An owner without a PrayingModule never counts as praying.
            if (Owner.HasModule<PrayingModule>()) {
                return Owner.GetModule<PrayingModule>().Active;
            }
            return false;
        }

        bool isResearchFinished() {
            return _slots.Any(each => each.Research == Research && each.CompletionTime != null && !(each.CompletionTime.GetRemainingSeconds() > 0));
        }

        bool isResearching() {
            // Counts a slot whenever it has a completion time, even one already elapsed, so ticks
            // keep updating after the research ends.
            return _slots.Any(each => each.Research == Research && each.CompletionTime != null);
        }

        IResearchSlot ResearchSlot
        {
            // Looked up afresh on every access. Null when no slot holds this research, which
            // UpdateSlotState and UpdateProduct treat as not yet placed in a slot.
            get { return _slots.Where(each => each.Research == Research).FirstOrDefault(); }
        }

        protected void Refresh() {
            // Any missing input hides the entry instead of drawing partial data.
            if (Owner == null || Slots == null || Research == null) {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            UpdateProducts();
            UpdatePrerequisites();
            // UpdateSlotState must run before UpdateInfos, which reads the state it sets.
            UpdateSlotState();
            UpdateInfos();
            TitleLabel.text = Loca.Get("research_" + (string)Research.Id + "_name");
            ResearchIcon.sprite = VOResearch.GetIcon(Research.Id);

            DescriptionLabel.text = Loca.Get("research_" + Research.Id.Value + "_description");
        }

        protected void UpdateProducts() {
            var productList = new List<ProductUserCount>();
            if (Research != null && Research.ProductSources != null) {
                foreach (IProductConversionEntry each in Research.ProductSources) {
                    if (each != null && each.Product != null) {
                        productList.Add(new ProductUserCount {
                            Product = each.Product,
                            Count = each.Quantity,
                            UserCount = _productManager.GetProductCount(each.Product.Id)
                        });
                    }
                }
            }
            _fromProductsContentProvider.UpdateData(productList, false);

            // The food display is instantiated once, under the product list's layout group, and
            // reused by later refreshes.
            if (_neededFood == null) {
                SetNeededFood();
            }
        }

        protected void UpdatePrerequisites() {
            List<string> prerequisiteNames = new List<string>();
            if (Research != null && Research.PrerequisiteIdentifiers != null) {
                foreach (MongoId each in Research.PrerequisiteIdentifiers) {
                    prerequisiteNames.Add(Loca.Get("research_" + each.Value + "_name"));
                }
            }
            _researchPrerequisitesContentProvider.UpdateData(prerequisiteNames, false);
        }

        protected override void OnTimerTick() {
            base.OnTimerTick();
            if (isResearching()) {
                UpdateSlotState();
                UpdateInfos();
            }
        }

        void UpdateSlotState() {
            bool prerequisitesNotMet = false;
            bool materialMissing = false;
            // Checks run in priority order with early returns. A research the manager reports
            // finished is Finished even if another research or praying is active, and an active
            // other research or praying masks every later check, including evo level.
            if (_researchManager.IsResearchFinished(Research.Id)) {
                _slotState = ResearchSlotState.Finished;
                return;
            }
            if (isOtherResearchRunning() || isPrayingRunning()) {
                _slotState = ResearchSlotState.OtherResearchRunning;
                return;
            }

            // A user evo level below the research's level decides on its own: level 3 against a
            // required 5 is unmet without consulting the prerequisite list. Otherwise every listed
            // prerequisite must be finished.
            if (_serviceLocator.GetService<IUserManager>().User.EvoLevel < Research.EvoLevel) {
                prerequisitesNotMet = true;
            } else if (Research.PrerequisiteIdentifiers != null && Research.PrerequisiteIdentifiers.Count > 0) {
                foreach (MongoId each in Research.PrerequisiteIdentifiers) {
                    prerequisitesNotMet = prerequisitesNotMet || !_researchManager.IsResearchFinished(each);
                }
            }
            
            if (Research != null && Research.ProductSources != null) {
                foreach (IProductConversionEntry each in Research.ProductSources) {
                    int count = _productManager.GetProductCount(each.Product.Id);
                    // A single short product is enough, for example needing 10 while holding 7.
                    if (count < each.Quantity) {
                        materialMissing = true;
                    }
                }
            }
            
            // Unmet prerequisites win over everything below. When a slot holds this research, its
            // completion time decides Finished or Researching. Without a completion time, the slot
            // is Planned if planned and unstarted, otherwise WorkerMissing. Material decides
            // between MaterialMissing and Startable only when no slot holds the research.
            if (prerequisitesNotMet) {
                _slotState = ResearchSlotState.PrerequisitesNotMet;
            } else if (ResearchSlot != null) {
                if (ResearchSlot.CompletionTime != null) {
                    // Zero or negative remaining seconds count as Finished.
                    if (ResearchSlot.CompletionTime.GetRemainingSeconds() <= 0) {
                        _slotState = ResearchSlotState.Finished;
                    } else {
                        _slotState = ResearchSlotState.Researching;    
                    }
                } else if (ResearchSlot.Planned && !ResearchSlot.Started) {
                    _slotState = ResearchSlotState.Planned;
                } else {
                    _slotState = ResearchSlotState.WorkerMissing;
                }
            } else {
                _slotState =  materialMissing ? ResearchSlotState.MaterialMissing : ResearchSlotState.Startable;
            }
        }

        string GetLockedInfo() {
            string info = String.Empty;
            // Other states produce an empty string, which clears LockedInfo.
            switch(_slotState) {
                case ResearchSlotState.PrerequisitesNotMet:
                    info = String.Format("{0} {1}", Loca.Get("construction_plan_needs_evo"), Research.EvoLevel.ToString());
                    break;
                case ResearchSlotState.OtherResearchRunning:
                    // UpdateSlotState reports OtherResearchRunning before checking evo level, so
                    // the missing evo level is re-checked here first and still gets shown.
                    if (_serviceLocator.GetService<IUserManager>().User.EvoLevel < Research.EvoLevel) {
                        info = String.Format("{0} {1}", Loca.Get("construction_plan_needs_evo"), Research.EvoLevel.ToString());
                    } else if (isPrayingRunning()) {
                        info = Loca.Get("research_praying_running");
                    } else if (isOtherResearchRunning()) {
                        info = Loca.Get("research_other_research_running");
                    }
                    break;
            }
            return info;
        }

        protected void UpdateInfos() {

            OverlayImage.gameObject.SetActive(
                _slotState == ResearchSlotState.PrerequisitesNotMet 
                || _slotState == ResearchSlotState.Researching
                || _slotState == ResearchSlotState.OtherResearchRunning
            );

            TimeIcon.gameObject.SetActive(_slotState == ResearchSlotState.Startable || _slotState == ResearchSlotState.OtherResearchRunning);

            StartButton.gameObject.SetActive(_slotState == ResearchSlotState.Startable || _slotState == ResearchSlotState.MaterialMissing);
            CancelResearch.gameObject.SetActive(_slotState == ResearchSlotState.Planned || _slotState == ResearchSlotState.WorkerMissing);
            // The slot is clickable only when it can be started, is short of material, or is
            // planned.
            SlotButton.interactable = (_slotState == ResearchSlotState.Startable || _slotState == ResearchSlotState.MaterialMissing || _slotState == ResearchSlotState.Planned);

            IsLocked.gameObject.SetActive(_slotState == ResearchSlotState.PrerequisitesNotMet);
            LockedInfo.text = GetLockedInfo();

            // The product list's parent container is hidden once the research is finished.
            FromProductsList.transform.parent.gameObject.SetActive(!(_slotState == ResearchSlotState.Finished));
            FinishedCheckMark.SetActive(_slotState == ResearchSlotState.Finished);

            // The cheat button is hidden in every state.
            CheatButton.gameObject.SetActive(false);

            switch (_slotState) {
                case ResearchSlotState.PrerequisitesNotMet:
                    TimeLabel.text = Loca.Get("research_state_prerequisites_not_met");
                    break;
                case ResearchSlotState.Finished:
                    TimeLabel.text = Loca.Get("research_state_done");
                    break;
                case ResearchSlotState.Startable:
                    TimeLabel.text = DateUtils.timeString(Research.Duration);
                    break;
                case ResearchSlotState.WorkerMissing:
                    TimeLabel.text = Loca.Get("research_state_missing_worker");
                    break;
                case ResearchSlotState.MaterialMissing:
                    TimeLabel.text = Loca.Get("research_state_missing_resources");
                    break;
                case ResearchSlotState.Researching:
                    // Researching implies ResearchSlot has a completion time, so its remaining
                    // seconds can be read directly.
                    TimeLabel.text = Loca.Get("research_state_researching", "time", DateUtils.timeString(ResearchSlot.CompletionTime.GetRemainingSeconds()));
                    break;
                // Planned reuses the missing-resources text.
                case ResearchSlotState.Planned:
                    TimeLabel.text = Loca.Get("research_state_missing_resources");
                    break;
                // Like Startable, this shows the research's full duration.
                case ResearchSlotState.OtherResearchRunning:
                    TimeLabel.text = DateUtils.timeString(Research.Duration);
                    break;
            }
        }

        private void SetNeededFood() {
            GameObject neededFood = Instantiate(NeededFoodPrefab);
            neededFood.transform.SetParent(FromProductsList.LayoutGroup.transform, false);

            _neededFood = neededFood.GetComponent<NeededFoodRessource>();
            if (_neededFood != null) {
                _neededFood.neededFoodAmount = _research.NeededFood;
                _neededFood.Refresh();
            }
        }

        protected void UpdateProduct(ProductQuantity vm, ProductUserCount data) {
            // Valid counts are highlighted while no slot holds this research or the slot is only
            // planned. The user's own counts appear only when no slot holds it.
            vm.HighlightValidCount = ResearchSlot == null || ResearchSlot.Planned;
            vm.ShowUserCount = ResearchSlot == null;
            vm.ProductCount = data;
        }
        
        protected void ResetProduct(ProductQuantity vm) {
            vm.ProductCount = null;
        }

        protected void UpdatePrerequisite(ResearchPrerequisite vm, String data) {
            vm.ResearchName = data;
        }
        
        /// <summary>
        /// Setting null makes the row hide itself through ResearchPrerequisite.Refresh.
        /// </summary>
        protected void ResetPrerequisite(ResearchPrerequisite vm) {
            vm.ResearchName = null;
        }
    }
}
