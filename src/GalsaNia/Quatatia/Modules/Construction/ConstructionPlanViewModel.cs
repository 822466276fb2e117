/*
 * Shows one construction plan as a UI card with its name, description, build time, lock or
 * research state, build count against the limit, and required resources next to the amounts the
 * player owns. Assigning Plan calls Refresh, and OnAwake calls it again after creating the paged
 * list provider that Refresh feeds at its end. Refresh relies on the product and evo managers
 * fetched in registerServices. Resource entries reach ProductQuantity views through the provider's
 * UpdateProduct and ResetProduct callbacks. A 3D preview can be drawn through EntityView, and
 * DeInit frees its camera, render texture and object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Research.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using UniExtensions;
using UnityEngine;
using UnityEngine.UI;
using Quatatia.Modules.Container;
using Alvario.Various.Exceptions;

namespace GalsaNia.Quatatia.Modules.Construction
{
    public class ConstructionPlanViewModel : ViewModelBehavior
    {
        public Image Placeholder;
        public Image LockedOverlay;
        public Image Background;
        public Image ConstructionImage;
        public UIGameEntityView EntityView;
        public Text Name;
        public Text Description;
        public Text TimeLabel;
        public Transform IsBuiltWidget;
        public Transform IsLockedWidget;
        public PagedListConfig PagedListConfig;
        public Button SelectButton;
        public Text SlotLockedText;
        public GameObject CultplaceLink;
        /// <summary>
        /// Created once in OnAwake and kept across plan changes; Refresh hands it the resource
        /// list, so Refresh needs OnAwake to have run first.
        /// </summary>
        private PagedListProvider<ProductUserCount, ProductQuantity> _pageContentProvider;
        /// <summary>
        /// Loaded in Init and cloned for each preview in SetUpEntityView.
        /// </summary>
        private Camera _cameraPrefab;
        /// <summary>
        /// Created on the first Refresh and reused by later ones.
        /// </summary>
        private NeededFoodRessource _neededFood;

        public GameObject NeededFoodPrefab;
        /// <summary>
        /// Refresh reads this to toggle IsBuiltWidget; setting it does not redraw the card by
        /// itself.
        /// </summary>
        public bool IsBuilt { get; set; }

        protected override void Init()
        {
            base.Init();
            _cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
        }

        IConstructionPlan _plan;
        /// <summary>
        /// Any assignment redraws the card at once; null shows the placeholder or hides the card.
        /// </summary>
        public IConstructionPlan Plan
        {
            get { return _plan; }
            set
            {
                _plan = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gives an empty string when no plan is set, so callers can compare ids without a null
        /// check.
        /// </summary>
        public string PlanId
        {
            get
            {
                return Plan != null ? Plan.Id.Value : string.Empty;
            }
        }

        /// <summary>
        /// Static, so all cards share it: each new preview object is placed at this x and the
        /// counter moves on by EntityOffset, giving x = 0, 10, 20 and so on at y = 100; this class
        /// never resets it.
        /// </summary>
        public static int XPOS = 0;
        private const int EntityOffset = 10;

        public override void OnAwake()
        {
            base.OnAwake();

            // The null check keeps the existing provider and its callbacks if OnAwake runs again.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new PagedListProvider<ProductUserCount, ProductQuantity>(PagedListConfig)
                {
                    UpdateDelegate = UpdateProduct,
                    ResetDelegate = ResetProduct,
                };
            }

            Refresh();
        }

        /// <summary>
        /// Owned count for this plan: for decoration plans, matching decorations in every container
        /// with a deco storage chamber, plus placed entities whose template's construction_plan_id
        /// equals the plan id; e.g. 2 stored plus 1 placed gives 3.
        /// </summary>
        public int GetBuildsCurrent()
        {
            IInstanceManager instanceManager = _serviceLocator.GetService<IInstanceManager> ();
            int decoCount = 0;

            // for decorations we need to check decos in deco storage chamber too
            if (Plan.Category == ConstructionCategory.Decoration) {
                // The `as` cast gives null when no decoration template matches the plan, and then
                // the storage count stays 0.
                VODecorationTemplate   decoTemplate   = ServiceLocator.Instance.GetService<IFactoryManager> ().GetFactory<DecorationFactory> ().GetTemplateByPlanID ((string)Plan.Id) as VODecorationTemplate;

                if (decoTemplate != null) {
                    IEnumerable<GameEntity> containers = instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONTAINER).Where((t) => {
                        return t.HasModule<DecoStorageChamberModule>();
                    });

                    if (containers != null) {
                        foreach (GameEntity container in containers) {
                            // A chamber whose data is not yet set adds nothing.
                            if (container.GetModule<DecoStorageChamberModule> ().Data != null) {
                                // check if container has this deco
                                decoCount += (container.GetModule<DecoStorageChamberModule> ().Data as VODecoStorageChamber).Decorations.Where (d => d.decoration_id.Equals ((string)decoTemplate.id)).Count ();
                            }
                        }
                    }
                }

            }


			GameEntityType   type   = GetEntityTypeByConstructionType();

            // Both the CONSTRUCTIONS type and the category's type are searched; an entity counts
            // only if it has a ParkObjectDataProvider whose template points at this plan.
            return decoCount + instanceManager.Own.EntityManager.GetEntitiesOfTypes(new GameEntityType[]{ GameEntityTypeStone.CONSTRUCTIONS, type }).Count((e) => {
                    return e.HasModule<ParkObjectDataProvider>() && (MongoId)e.GetModule<ParkObjectDataProvider>().Template.construction_plan_id == (string)Plan.Id;
                });
        }

        /// <summary>
        /// FriendShop shares DECORATIONS with Decoration, and any other category falls back to
        /// BUILDINGS.
        /// </summary>
        private GameEntityType GetEntityTypeByConstructionType()
        {
            switch (Plan.Category)
            {
            case ConstructionCategory.Building:
                return GameEntityTypeStone.BUILDINGS;
            case ConstructionCategory.Decoration:
            case ConstructionCategory.FriendShop:
                return GameEntityTypeStone.DECORATIONS;
            case ConstructionCategory.Enclosure:
                return GameEntityTypeStone.ENCLOSURES;
            case ConstructionCategory.Field:
                return GameEntityTypeStone.FIELD;
            }
            return GameEntityTypeStone.BUILDINGS;
        }

        /// <summary>
        /// Refresh treats a value of 0 or less as no limit.
        /// </summary>
        public int GetBuildsMax()
        {
            return Plan.MaxCount;
        }

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _factoryManager = _serviceLocator.GetService<IFactoryManager>();
            _evoManager = _serviceLocator.GetService<IEvoLevelProvider>();
        }

        /// <summary>
        /// The preview object and camera are built only while EntityView has no object, but the
        /// camera offset is worked out again on every call.
        /// </summary>
        private void SetUpEntityView()
        {
            if (Plan != null)
            {
                if (EntityView.GameObject == null)
                {
                    EntityView.Camera = EntityCloner.Clone((string)Plan.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);
                    EntityView.GameObject = UIGameEntityRenderer.CreateGameObject(GetTypeByCategory(Plan.Category)
                        , (string)_factoryManager.GetConstructionPlanResult(Plan).id);
                    // Changes the shader of the first child MeshRenderer only.
                    EntityView.GameObject.GetComponentInChildren<MeshRenderer>().material.shader = Shader.Find("Unlit/Transparent Cutout");
                    EntityView.GameObject.SetLayer(LayerMask.NameToLayer("UI3D"));
                    EntityView.GameObject.transform.position = new Vector3(XPOS, 100f, 0);
                    XPOS += EntityOffset;
                }
                Bounds bounds = EntityView.GameObject.GetComponentInChildren<MeshRenderer>().bounds;
                float wideness = bounds.extents.y;
                if (bounds.extents.z > wideness) {
                    wideness = bounds.extents.z;
                }
                // The camera sits back by five times the larger of the y and z extents, e.g.
                // extents (2, 1, 4) give an offset of (1, 3, -20).
                Vector3 startPos = new Vector3(bounds.extents.x / 2.0f, 3, -(wideness * 5));
                EntityView.OffsetCamera = startPos;
                EntityView.OffsetLookAt = new Vector3(0, 1f, 0);
                EntityView.UpdateCamAndTexture();
            }
        }

        /// <summary>
        /// Gives the type string for UIGameEntityRenderer; FriendShop and any other category fall
        /// back to "decoration".
        /// </summary>
        private string GetTypeByCategory(ConstructionCategory category)
        {
            switch (category)
            {
                case ConstructionCategory.Building:
                    return "building";

                case ConstructionCategory.Decoration:
                    return "decoration";

                case ConstructionCategory.Enclosure:
                    return "enclosure";

                case ConstructionCategory.Field:
                    return "field";
            }
            return "decoration";
        }

        protected virtual void Refresh()
        {
            // With no plan, the placeholder is shown if one is set; otherwise the whole card is
            // deactivated.
            if (Plan == null)
            {
                if (Placeholder != null)
                {
                    Placeholder.gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                }

                return;
            }
            // Becomes true only when the select button is shown, so a card without a SelectButton
            // keeps LockedOverlay on.
            bool canSetSelectButton = false;

            if (Placeholder != null)
            {
                Placeholder.gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }

            if (Name != null)
            {
                // The key is built from the plan id, e.g. id "abc" gives
                // "construction_plan_abc_name".
                Name.text = Loca.Get("construction_plan_" + Plan.Id.Value + "_name");
            }

            if (Description != null)
            {
                Description.text = Loca.Get("construction_plan_" + Plan.Id.Value + "_info_text");
            }

            //Set setup activator - isBuilt
            if (IsBuiltWidget != null)
            {
                IsBuiltWidget.gameObject.SetActive(IsBuilt);
            }

            // set setup activator - isEnabled
            if (SelectButton != null)
            {
                SlotLockedText.gameObject.SetActive(false);
                // The plan can be selected only if it is unlocked and the player's evo level is at
                // least the plan's required level.
                if (Plan.IsUnlocked() && Plan.EvolutionLevel <= _evoManager.EvoLevel.Level)
                {
                    SelectButton.gameObject.SetActive(true);
                    canSetSelectButton = true;
                    SelectButton.gameObject.GetComponentInChildren<Text>().text = Loca.Get("construction_plan_button");
                }
                else
                {
                    SelectButton.gameObject.SetActive(false);
                    SlotLockedText.gameObject.SetActive(true);
                    IResearchManager rm = _serviceLocator.GetService<IResearchManager>();
                    IEnumerable<IResearch> researches = rm.GetRequiredResearchesForConstruction(Plan.Id.Value);

                    // The research text appears only if the plan is locked, needs at least one
                    // research and none of those is finished; any other case, such as an unlocked
                    // plan with too low an evo level, shows the required evo level.
                    if (!Plan.IsUnlocked() && researches != null && researches.Count() > 0 && !researches.Any((IResearch research) =>
                        {
                            return rm.IsResearchFinished(research.Id);}))
                    {
                        // Only the first required research is named.
                        SlotLockedText.text = string.Format("{0} {1}", Loca.Get("construction_plan_needs_research")
                                                            , Loca.Get(String.Format("research_{0}_name", researches.First().Id.Value)));
                        // Takes the first building of type RESEARCH; if there is none, the link
                        // stays hidden.
                        GameEntity researchBuilding =   ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.
                            GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).Where(each =>
                                each.GetModule<BuildingDataProvider>().BuildingType == BuildingType.RESEARCH).FirstOrDefault();

                        UpgradeModule ugm = researchBuilding != null ? researchBuilding.GetModule<UpgradeModule>() : null;
                        // The link is offered only while no research is running and the research
                        // building's upgrade module exists and is not active.
                        if(!rm.IsResearching && ugm!=null && !ugm.Active)
                        {
                            CultplaceLink.SetActive(true);
                        }
                        else
                        {
                            CultplaceLink.SetActive(false);
                        }
                    }

                    else
                    {
                        CultplaceLink.SetActive(false);
                        SlotLockedText.text = string.Format("{0} {1}", Loca.Get("construction_plan_needs_evo"), Plan.EvolutionLevel);
                    }
                }
            }

            // Used without a null check, so TimeLabel must be assigned.
            TimeLabel.text = DateUtils.timeSpanString(Plan.ConstructionTime, false);

            int currBuilds = GetBuildsCurrent();
            int maxBuilds = Plan.MaxCount;
            bool haveAllBuilds = false;

            // A positive limit that is reached overrides the locked text: e.g. max 3 with 3 owned
            // shows the limit message and hides the select button and link, even for an unlocked
            // plan.
            if (maxBuilds > 0 && currBuilds >= maxBuilds)
            {
                haveAllBuilds = currBuilds >= maxBuilds;
                // The placeholder names and values are passed in pairs: "current", "3", "max",
                // "3".
                SlotLockedText.text = Loca.Get("construction_limit_reached", new string[]{"current", currBuilds.ToString (), "max", maxBuilds.ToString ()});
                SlotLockedText.gameObject.SetActive (true);
                CultplaceLink.SetActive(false);
                SelectButton.gameObject.SetActive(false);
            }

            // The locked widget is shown when the plan is locked or its limit is reached.
            if (Plan.IsUnlocked() && !haveAllBuilds && IsLockedWidget != null)
            {
                IsLockedWidget.gameObject.SetActive(false);
            }
            else if (IsLockedWidget != null)
            {
                IsLockedWidget.gameObject.SetActive(true);
            }

            if (ConstructionImage != null)
            {
                ConstructionImage.sprite = VOConstructionPlan.GetIcon((string)Plan.Id, true);
            }

            // The overlay covers the card when the plan is locked, its limit is reached or it
            // cannot be selected, for example when the evo level is too low.
            LockedOverlay.gameObject.SetActive(!Plan.IsUnlocked() || haveAllBuilds || !canSetSelectButton);

            // iterate through resources
            List<ProductUserCount> resList = new List<ProductUserCount>();
            // A plan without a resource list is a config error; the message uses the localized
            // plan name.
            if (Plan.Resources == null)
            {
                throw new ConfigMissingException("Resources for plan '" + Loca.Get("construction_plan_" + Plan.Id.Value + "_name") + "' is missing");
            }

            // Each entry pairs the product template with the amount the player owns (UserCount)
            // and the amount the plan needs (Count).
            foreach (VOConstructionPlanResource resource in Plan.Resources)
            {
                resList.Add(new ProductUserCount()
                {
                    Product = _productManager.GetTemplate(resource.ProductId),
                    UserCount = _productManager.GetProductCount(resource.ProductId),
                    Count = resource.Count
                });
            }

            SetNeededFood();

            _pageContentProvider.UpdateData(resList, false);
        }

        /// <summary>
        /// Puts the food widget into the same layout group as the resource entries the first time,
        /// then updates its amount on each refresh.
        /// </summary>
        private void SetNeededFood()
        {
            if (_neededFood == null)
            {
                GameObject go = Instantiate(NeededFoodPrefab);
                go.transform.SetParent(PagedListConfig.LayoutGroup.transform, false);
                _neededFood = go.GetComponent<NeededFoodRessource>();
            }
            if (_neededFood != null)
            {
                _neededFood.neededFoodAmount = Plan.NeededFood;
                _neededFood.Refresh();
            }
        }
        protected override void DeInit()
        {
            base.DeInit();
            DestroyRenderObjects();
        }

        /// <summary>
        /// The camera's render texture is destroyed along with the camera. Both references are
        /// cleared, so a repeated call does nothing and SetUpEntityView builds fresh objects.
        /// </summary>
        public void DestroyRenderObjects()
        {
            if (EntityView.Camera != null)
            {
                Destroy(EntityView.Camera.targetTexture);
                Destroy(EntityView.Camera.gameObject);
                EntityView.Camera = null;
            }

            if (EntityView.GameObject != null)
            {
                Destroy(EntityView.GameObject);
                EntityView.GameObject = null;
            }

        }

        /// <summary>
        /// Provider callback that binds one resource entry to a reused view, showing the owned
        /// amount and highlighting whether it is enough.
        /// </summary>
        private void UpdateProduct(ProductQuantity vm, ProductUserCount data)
        {
            vm.ProductCount = data;
            vm.ShowUserCount = true;
            vm.HighlightValidCount = true;
        }

        /// <summary>
        /// Clears the binding when the provider releases a view.
        /// </summary>
        private void ResetProduct(ProductQuantity vm)
        {
            vm.ProductCount = null;
        }

        private IProductManager _productManager;

        private IFactoryManager _factoryManager;

        private IEvoLevelProvider _evoManager;

        /// <summary>
        /// Opens the research window on the plan's first required research and moves the camera to
        /// the research building's center cell; it needs at least one required research and a
        /// research building and has no fallback if either is missing.
        /// </summary>
        public void LockedResearchClicked()
        {
             String researchId= _serviceLocator.GetService<IResearchManager>().GetRequiredResearchesForConstruction(Plan.Id.Value).First().Id.Value;
             GameEntity researchBuilding = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).Where(each => each.GetModule<BuildingDataProvider>().BuildingType == BuildingType.RESEARCH).FirstOrDefault();
             _bus.Publish(new Navigate(this, typeof(ResearchWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ResearchWindowAction(researchBuilding.GetModule<BuildingDataProvider>(), ResearchWindowState.Research, researchId), true));
             _bus.Publish(new FocusMessage(researchBuilding.Spatial.CenterCell, this, true));
        }
    }
}
