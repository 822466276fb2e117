// The host's part (Unity's player): builds the objects of the start scene that the game's scripts look for
// and runs frames. The whole scene is there and active before any of its objects wakes, as when Unity loads a
// scene; they wake one by one, Bootstrap first; the UI's objects sit
// under a canvas. There are no scene files, so each serialized reference of a scene object that is
// not set gets a blank object of its type, as a scene would hold it; a prefab the scene refers to or the game
// loads by type name (popups, windows, in-game infos, context menus, tool tips), and the park's entity visuals
// that the content server's bundles would hold, are the engine's blank placeholders carrying the components the
// game looks up in their copies. Missing art stays blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alvario.Modules.CrossPromotion2;
using Alvario.Modules.NewsLetter;
using Alvario.Scripts.Components;
using Alvario.Stonies.Modules.Hints;
using Alvario.Stonies.UI;
using Alvario.Stonies.UI.TimeChallenge;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Assets.Quatatia.Helper;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Animations;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Quatatia.Modules.Employees;
using PigeonCoopToolkit.Effects.Trails;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Energy.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.Needs.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.PlayerHelp;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quatatia.Player
{
    public static class Host
    {
        // The objects of the scene, which wake once the whole scene is there and active, one by one, Bootstrap first.
        private static readonly List<GameObject> Scene = new List<GameObject>();
        private static Transform _canvas;

        public static Bootstrap CreateScene()
        {
            Scene.Clear();
            _canvas = null;
            var bootstrapObject = new GameObject("Bootstrap");
            bootstrapObject.SetActive(false);
            Scene.Add(bootstrapObject);
            bootstrapObject.AddComponent<UniWebMessageQueue>();
            bootstrapObject.AddComponent<LevelLoader>().Root = new GameObject("Levels").transform;
            bootstrapObject.AddComponent<WWWResourceLoader>();
            bootstrapObject.AddComponent<ResourcesResourceLoader>();
            bootstrapObject.AddComponent<AllResourcesResourceLoader>();
            // The newsletter's popup prefab (an asset, which never wakes) is the game's own; it holds the "News" group.
            var newsLetter = bootstrapObject.AddComponent<NewsLetterModule>();
            const string newsPopupPath = "Host/NewsLetterModule/NewsfeedPopupPrefab";
            Prefab(newsPopupPath, typeof(StoniesNewsLetterPopup));
            var newsPopup = Resources.Load<StoniesNewsLetterPopup>(newsPopupPath);
            typeof(NewsLetterModule).GetField("NewsfeedPopupPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(newsLetter, newsPopup);
            NewsGroup(newsPopup, newsPopupPath);
            Wire(newsLetter);
            var bootstrap = bootstrapObject.AddComponent<Bootstrap>();
            bootstrap.AmbientLoopAudioSource = new GameObject("AmbientLoop").AddComponent<AudioSource>();
            bootstrap.DefaultAudioSource = new GameObject("DefaultAudio").AddComponent<AudioSource>();
            new GameObject("UICamera", typeof(Camera));
            // The UI's input dispatcher, which selects the buttons that popups add.
            new GameObject("EventSystem", typeof(EventSystem));
            // The camera rig over the first level's focus, which moves the main camera under it; the camera is raised
            // above the rig and tilted down onto the ground at the rig's point.
            var rig = SceneObject<CameraComponent>(c =>
            {
                c.transform.position = new Vector3(80, 0, -100);
                var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                camera.transform.SetParent(c.transform, false);
                camera.transform.localPosition = new Vector3(0, 20, -20);
                camera.transform.localRotation = Quaternion.Euler(45, 0, 0);
                c.mainCamera = camera.GetComponent<Camera>();
            }, false);
            // The first level's scene: where the camera focuses and the first workers come in.
            var level = Resources.Load<FocusAndSpawnComponent>("Scenes/Level01");
            level.FocusPosition = PrefabPart<Transform>(level.transform, "Scenes/Level01/Focus");
            level.FocusPosition.position = new Vector3(80, 0, -100);
            level.SpawnPosition = PrefabPart<Transform>(level.transform, "Scenes/Level01/Spawn");
            level.SpawnPosition.position = new Vector3(80, 0, -104);
            var loadingScreen = SceneObject<LoadingScreen>();
            // The button that ends the intro is hidden until the intro is there; its click event holds SkipIntro.
            loadingScreen.SkipButton.gameObject.SetActive(false);
            loadingScreen.SkipButton.onClick.AddListener(loadingScreen.SkipIntro);
            Prefabs();
            SceneObject<PopupManager>();
            // The hints' renderers, one for each place a hint is shown.
            SceneObject<HintManager>(m => m.Renderers = Array.ConvertAll((HintManager.RenderTypes[])Enum.GetValues(typeof(HintManager.RenderTypes)),
                t => new HintManager.HintRendererRef { RenderType = t, Renderer = (HintsRenderer)Blank(m.transform, t + "HintRenderer", typeof(HintsRenderer), 3) }));
            SceneObject<SoundEnabler>();
            // The HUD: its buttons call the menu's handlers; the time challenge button's time label has an outline.
            HudButtons(SceneObject<MenuButtons>());
            SceneObject<ActionButtons>(a =>
            {
                a.BtnTimeChallengePrefab = (TimeChallengeButton)Blank(a.transform, "BtnTimeChallenge", typeof(TimeChallengeButton), 3);
                ((Component)typeof(TimeChallengeButton).GetField("LblTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a.BtnTimeChallengePrefab)).gameObject.AddComponent<Outline>();
            });
            // The cross promotion's HUD button is the module's object.
            SceneObject<CrossPromotion2Module>(m => m.gameObject.AddComponent<Button>());
            SceneObject<PinUIRenderManager>(PinPrefabs);
            // The HUD's widgets: the warehouse with a drop target for each category, the energy with its spells.
            // The warehouse takes back the gear of a slot's tile dragged onto it, an employee's or a repair slot's.
            SceneObject<WarehouseWidget>(w =>
            {
                w.CategoryDropTargets = Enumerable.Range(0, 6).Select(i => (Transform)Blank(w.transform, "Category" + i, typeof(Transform), 1)).ToArray();
                var takeBack = DropAction(w.gameObject, "OnDrop");
                w.gameObject.AddComponent<GalsaNia.Assets.Quatatia.Modules.Items.Products.Scripts.DropInventorySlotHandler>().Action = takeBack;
                w.gameObject.AddComponent<GalsaNia.Quatatia.Modules.Repair.DropEquipmentSlotHandler>().Action = takeBack;
            });
            SceneObject<EnergyWidget>(e => e.Spells = ((SpellType[])Enum.GetValues(typeof(SpellType))).Select(t => new EnergyWidget.Spell
            {
                SpellType = t, Toggle = (Toggle)Blank(e.transform, t + "Toggle", typeof(Toggle), 2), Icon = (Transform)Blank(e.transform, t + "Icon", typeof(Transform), 1),
                IconOverlay = (Transform)Blank(e.transform, t + "IconOverlay", typeof(Transform), 1), ScreenOverlay = (Transform)Blank(e.transform, t + "ScreenOverlay", typeof(Transform), 1),
            }).ToList());
            // The warehouse's open and close clips end with their event to the widget.
            Animator.BlankClipEvents = Animator.BlankClipEvents.Concat(new[] { Tuple.Create("IsOpen", true, "OnAnim"), Tuple.Create("IsOpen", false, "OnAnim") }).ToArray();
            // The food bar's buy button: its click event holds BuyFood.
            SceneObject<NeedsWidget>(n => ((Button)Blank(n.transform, "BuyFoodButton", typeof(Button), 2)).onClick.AddListener(n.BuyFood));
            SlotDrops(SceneObject<InventoryWidget>());
            SlotDrops(SceneObject<EmployeeContextMenu>().Inventory);
            // The HUD of a friend's park, internal to the game's assembly; its finish-jobs button's click event holds FinishJobs.
            SceneObject(typeof(Bootstrap).Assembly.GetType("FriendVisitUi", true), ui =>
            {
                var finish = (Button)Blank(ui.transform, "FinishJobsButton", typeof(Button), 2);
                finish.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), ui, "FinishJobs"));
                ui.GetType().GetField("FinishJobsButton").SetValue(ui, finish.gameObject);
            });
            SceneObject<ToolTipManager>();
            // The icon that follows a drag: the cursor's own image, which registers with the drag manager when it wakes.
            SceneObject<GalsaNia.Quatatia.Input.DragDrop.DragDropCursor>(c => c.DragDropIcon = c.gameObject.AddComponent<Image>());
            // The park's input, which turns taps and drags on the park into the game's input.
            SceneObject<ParkInputComponent>(p => p.CameraComponent = rig);
            // The placement controls that a mode placing an entity is handed.
            SceneObject<PlacementButtonProvider>();
            // The canvases that pins and in-game infos are placed on, found by name.
            var infos = new GameObject("UI - Infos", typeof(RectTransform), typeof(Canvas));
            new GameObject("Pins", typeof(RectTransform), typeof(Canvas)).transform.SetParent(infos.transform, false);
            // The render components that mirror the park's entities are internal to the game's assembly.
            SceneObject(typeof(Bootstrap).Assembly.GetType("ParkRenderComponent", true), RenderPrefabs, false);
            SceneObject(typeof(Bootstrap).Assembly.GetType("GalsaNia.Quatatia.Modules.Agents.AgentRenderComponent", true), RenderPrefabs, false);
            EntityPrefabs();
            Engine.LoadScene(Scene);
            return bootstrap;
        }

        // The newsletter popup's "News" group, parts of the popup's prefab: a swipe list of a page at a time, each page
        // in the Stonies layout with its title, text and picture.
        private static void NewsGroup(StoniesNewsLetterPopup popup, string path)
        {
            var page = PrefabPart<StoniesOldStandartNewsLayout>(popup.transform, path + "/Page");
            WirePrefab(page, page.transform, path + "/Page", PartDepth, new Type[0]);
            page.Titles.Add(PrefabPart<Text>(page.transform, path + "/Page/Title"));
            page.Descriptions.Add(PrefabPart<Text>(page.transform, path + "/Page/Description"));
            page.Images.Add(PrefabPart<RawImage>(page.transform, path + "/Page/Image"));
            var group = PrefabPart<StoniesNewsGroupView>(popup.transform, path + "/News");
            group.SwipeListConfig = PrefabPart<GalsaNia.Quatatia.Helper.SwipeListConfig>(popup.transform, path + "/SwipeListConfig");
            group.SwipeListConfig.Prefab = page.gameObject;
            group.SwipeListConfig.ItemsPerPage = 1;
            WirePrefab(group.SwipeListConfig, popup.transform, path + "/SwipeListConfig", PartDepth, new Type[0]);
            var groups = (System.Collections.IList)typeof(StoniesNewsLetterPopup).GetField("Groups", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
            var news = (global::Alvario.Various.StringObjectPair<StoniesNewsGroupView>)Activator.CreateInstance(groups.GetType().GetGenericArguments()[0]);
            news.Key = "News";
            news.Obj = group;
            groups.Add(news);
        }

        // A button of the HUD for each of the menu's handlers, named after it, that sounds "menu_open" when clicked and
        // is a tutorial's button of that id; a feature's button is hidden until the feature is unlocked.
        private static void HudButtons(MenuButtons menu)
        {
            foreach (var handler in typeof(MenuButtons).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                var button = (Button)Blank(menu.transform, handler.Name, typeof(Button), 2);
                var tutorialButton = button.gameObject.AddComponent<GalsaNia.Quatatia.Modules.Tutorial.Scripts.TutorialButton>();
                tutorialButton.Id = handler.Name;
                tutorialButton.SubId = new GalsaNia.Quatatia.Modules.Tutorial.Scripts.PropertyReference();
                // The shop's button is the shop feature's, shown while that is unlocked.
                if (handler.Name == "ShowShop")
                {
                    button.gameObject.AddComponent<GalsaNia.Quatatia.Modules.Unlocking.Scripts.UnlockableFeatureButton>().Id = "feature_shop";
                }
                var sound = button.gameObject.AddComponent<GalsaNia.Quatatia.Modules.Sound.Scripts.PlayUISound>();
                sound.Sound = "menu_open";
                button.onClick.AddListener(sound.PlaySound);
                button.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), menu, handler));
            }
        }

        // A developer build's first scene: the developer console with its parts, its toggles calling its handlers and its
        // language list holding the game's languages; the console loads "default" itself.
        public static global::Alvario.Scripts.UI.DeveloperConsole CreateConsoleScene()
        {
            Scene.Clear();
            _canvas = null;
            var console = SceneObject<global::Alvario.Scripts.UI.DeveloperConsole>();
            console.transform.Find("toggleConsole").GetComponent<Toggle>().onValueChanged.AddListener(on => console.ChangeConsole());
            console.transform.Find("toggleToolTip").GetComponent<Toggle>().onValueChanged.AddListener(on => console.ChangeToggleTooltip());
            console.transform.Find("_togglePortalLogin").GetComponent<Toggle>().onValueChanged.AddListener(on => console.ChangeTogglePortalLogin());
            console.transform.Find("_dropDownLanguage").GetComponent<Dropdown>().AddOptions(global::Alvario.Languages.LanguageHelper.GetAvailableLanguageCodes().ToList());
            Engine.LoadScene(Scene);
            return console;
        }

        // The player's click on a button.
        // Starts the game from the start scene as a new user would, who presses the loading screen's button after
        // the intro; true once all services are initialized and the loading screen is hidden.
        public static bool StartGame(TimeSpan timeout, Action<string> report, bool console = false)
        {
            // The machine's host settings point the cross promotion's ad host at the configured game server.
            UnityEngine.Networking.UnityWebRequest.HostAddresses["crosspromo.example"] = new Uri(System.Xml.Linq.XElement.Parse(
                Resources.Load<TextAsset>("config").text).Element("remote").Element("baseurl").Value).Authority;
            // A developer build starts from the developer console's scene; the start scene comes when that loads "default".
            if (console)
            {
                CreateConsoleScene();
                report("[Host] developer console's scene loaded");
                if (!RunUntil(() => GameObject.Find("default") != null, timeout))
                {
                    return false;
                }
            }
            CreateScene();
            report("[Host] Bootstrap awake, services registered and loaded");
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bool allInitialized = false, loadingScreenHidden = false;
            int initialized = 0;
            bus.Subscribe<GameVersionValidatedMessage>(m => report("[Host] game version valid: " + m.VersionValid));
            bus.Subscribe<UserLoggedInMessage>(m => report("[Host] user logged in"));
            bus.Subscribe<InitializedMessage>(m =>
            {
                initialized++;
                report("[Host] initialized: " + m.InitializedObject.GetType().FullName);
            });
            bus.Subscribe<CompleteParkHandledMessage>(m => report("[Host] park loaded"));
            bus.Subscribe<AllInitializedMessage>(m =>
            {
                report("[Host] all initialized (" + initialized + " services)");
                allInitialized = true;
            });
            bus.Subscribe<LoadingScreenHiddenMessage>(m =>
            {
                report("[Host] loading screen hidden");
                loadingScreenHidden = true;
            });
            var loadingScreen = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
            return RunUntil(() =>
            {
                if (loadingScreen.SkipButton.gameObject.activeInHierarchy)
                {
                    report("[Host] the player presses the loading screen's button");
                    Click(loadingScreen.SkipButton);
                }
                return allInitialized && loadingScreenHidden;
            }, timeout);
        }

        public static void Click(Button button)
        {
            button.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        // Runs frames, giving the network time between them, until the condition holds or the time is up.
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                Engine.Frame();
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(2);
            }
            return false;
        }

        private static T SceneObject<T>(Action<T> prepare = null, bool ui = true) where T : Component
        {
            return (T)SceneObject(typeof(T), prepare == null ? (Action<Component>)null : c => prepare((T)c), ui);
        }

        // A scene object, asleep until the whole scene is there; the UI's objects sit under its canvas.
        private static Component SceneObject(Type type, Action<Component> prepare = null, bool ui = true)
        {
            var gameObject = ui ? new GameObject(type.Name, typeof(RectTransform)) : new GameObject(type.Name);
            gameObject.SetActive(false);
            if (ui)
            {
                _canvas = _canvas ?? new GameObject("UI", typeof(RectTransform), typeof(Canvas)).transform;
                gameObject.transform.SetParent(_canvas, false);
            }
            var component = gameObject.AddComponent(type);
            if (prepare != null)
            {
                prepare(component);
            }
            Wire(component);
            Scene.Add(gameObject);
            return component;
        }

        // The base prefabs a render component instantiates for each entity and each visual element, with the
        // component the prefab carries: the link to the entity, the visual element holders.
        private static void RenderPrefabs(Component render)
        {
            Prefab(render, "GameObjectBasePrefab", typeof(GameEntityComponent));
            Prefab(render, "VisualElementBase", typeof(VisualElementComponent));
            Prefab(render, "BuildingVisualBase", typeof(VisualBuildingElementComponent));
            // The effect over an idle worker is a prefab too, not a part of the scene's render object.
            var idleEffect = render.GetType().GetField("FXDudeHasNothingToDo");
            if (idleEffect != null)
            {
                idleEffect.SetValue(render, Resources.Load("Host/" + render.GetType().Name + "/FXDudeHasNothingToDo", typeof(ParticleSystem)));
            }
        }

        // The park's entity visuals, which the content server's pack holds (its manifest names each kind's prefab):
        // the placeholder prefab of each kind, by name; a worker's is named after its gender and life phase; and
        // the equipment a worker holds.
        private static void EntityPrefabs()
        {
            var names = new List<string> { "object", "animated", "worker" };
            for (int phase = 1; phase <= 4; phase++)
            {
                names.Add("maleLifePhase" + phase);
                names.Add("femaleLifePhase" + phase);
            }
            names.ForEach(name => AssetBundle.Hold(EntityPrefab(name)));
            // The weapon a hunter holds while hunting, named after its product.
            AssetBundle.Hold(Resources.Load<GameObject>("Host/Entities/product_spear"));
        }

        // An entity's prefab: its model; an animated one with its animation controller and player; a worker also
        // with its actor controller, whose animator plays its clips through an override of the model's
        // controller, its sound source, its body (one bone, the model), selection particles, the friend buff's
        // particles and its trail (which shows while the particles are off).
        private static GameObject EntityPrefab(string name)
        {
            var path = "Host/Entities/" + name;
            var prefab = Resources.Load<GameObject>(path);
            if (prefab.transform.childCount == 0)
            {
                var model = PrefabPart<MeshRenderer>(prefab.transform, path + "/model");
                if (name == "animated")
                {
                    prefab.AddComponent<AutoAnimationController>();
                    prefab.AddComponent<SimpleMecanimAnimationPlayer>();
                }
                else if (name != "object")
                {
                    var animator = prefab.AddComponent<HumanActorController>().GetComponent<Animator>();
                    animator.runtimeAnimatorController = new AnimatorOverrideController(WorkerController());
                    animator.applyRootMotion = true;
                    prefab.AddComponent<AudioSource>();
                    var body = PrefabPart<SkinnedMeshRenderer>(prefab.transform, path + "/body");
                    body.sharedMaterial = new Material(Shader.Find("Standard"));
                    body.sharedMesh = new Mesh { bindposes = new Matrix4x4[1] };
                    body.bones = new[] { model.transform };
                    PrefabPart<ParticleSystem>(prefab.transform, path + "/selection").gameObject.SetActive(false);
                    PrefabPart<ParticleSystem>(prefab.transform, path + "/friendBuffEffect");
                    PrefabPart<SmoothTrail>(prefab.transform, path + "/friendBuffTrail");
                }
            }
            return prefab;
        }

        // A worker's animator controller (placeholder art): it stands (Idle), turns on the spot (StandTurn), walks 1 m/s
        // bending up to 180 degrees/s by its Direction (Walk), turns around on the way (TurnAround).
        private static UnityEditor.Animations.AnimatorController WorkerController()
        {
            var controller = new UnityEditor.Animations.AnimatorController();
            var states = controller.layers[0].stateMachine;
            var walkTree = new UnityEditor.Animations.BlendTree { blendParameter = "Direction" };
            for (int side = -1; side <= 1; side++)
                walkTree.AddChild(new AnimationClip { averageSpeed = Vector3.forward, averageAngularSpeed = 180f * side }, side);
            UnityEditor.Animations.AnimatorState idle = states.AddState("Idle"), walk = states.AddState("Walk"), standTurn = states.AddState("StandTurn"), turnAround = states.AddState("TurnAround");
            walk.motion = walkTree;
            turnAround.motion = new AnimationClip { averageAngularSpeed = 180f };
            idle.AddTransition(walk).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "Walk");
            idle.AddTransition(standTurn).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "StandTurn");
            walk.AddTransition(idle).AddCondition(UnityEditor.Animations.AnimatorConditionMode.IfNot, 0f, "Walk");
            walk.AddTransition(turnAround).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "TurnAround");
            standTurn.AddTransition(idle).hasExitTime = true;
            turnAround.AddTransition(walk).hasExitTime = true;
            return controller;
        }

        // One pin prefab per base type: the object placed over its entity, and in it the pin that pops in and out.
        private static void PinPrefabs(Component component)
        {
            var manager = (PinUIRenderManager)component;
            manager.Prefabs = new List<StringGameObjectPair>();
            foreach (PinBaseType type in Enum.GetValues(typeof(PinBaseType)))
            {
                var prefab = Resources.Load<EntityInfoComponent>("Host/Pins/" + type).gameObject;
                // A missing worker's pin is a pin of its own kind.
                var pin = (Pin)Resources.Load("Host/Pins/" + type + "/Pin", type == PinBaseType.NotificationMissingWorker ? typeof(Pin).Assembly.GetType("GalsaNia.Quatatia.Modules.Pins.MissingWorkerPin") : typeof(Pin));
                pin.transform.SetParent(prefab.transform, false);
                if (pin.GetComponent<AppearingEffects>() == null)
                {
                    pin.gameObject.AddComponent<AppearingEffects>();
                }
                pin.BaseImage = PrefabPart<Image>(pin.transform, "Host/Pins/" + type + "/Pin/Base");
                pin.IconImage = PrefabPart<Image>(pin.transform, "Host/Pins/" + type + "/Pin/Icon");
                manager.Prefabs.Add(new StringGameObjectPair { key = type.ToString(), gameObject = prefab });
            }
        }

        // The prefabs inside a popup that it makes copies of (by field name, or type and field name), with the
        // component it looks up in its copies.
        private static readonly Dictionary<string, Type> PopupParts = new Dictionary<string, Type>
        {
            { "ButtonPrefab", typeof(Button) },
            { "PricePrefab", typeof(GalsaNia.Quatatia.Modules.Notifications.Scripts.PriceDisplayConfig) },
            { "PagePrefab", typeof(GridLayoutGroup) },
            { "SwipeListPager.Prefab", typeof(PagerIconViewModel) },
            { "PaintingPartPrefab", typeof(Quatatia.Modules.CavePaintings.UI.PaintingPartViewModel) },
            { "EmployeeChooseJobMenu.ButtonPrefab", typeof(GalsaNia.Quatatia.Input.Scripts.ContextMenuButton) },
        };

        // The page sizes of swipe lists by their item's view model: the cave's chambers and stored decorations six
        // a page, the paintings one, the friends, the shop's and the bank's items six, the employees four.
        private static readonly Dictionary<Type, int> PageSizes = new Dictionary<Type, int>
        {
            { typeof(Quatatia.Modules.Container.ui.ContainerChamberViewModel), 6 },
            { typeof(Quatatia.Modules.Container.ui.ChamberDecoViewModel), 6 },
            { typeof(Quatatia.Modules.CavePaintings.UI.PaintingViewModel), 1 },
            { typeof(GalsaNia.Quatatia.Modules.Friends.FriendViewModel), 6 },
            { typeof(GalsaNia.Quatatia.Modules.Shop.Scripts.ShopItemWrapperViewModel), 6 },
            { typeof(global::Alvario.Stonies.Payment.PaymentStoreItemViewModel), 6 },
            { typeof(GalsaNia.Quatatia.Modules.Employees.Scripts.EmployeeViewModel), 4 },
        };

        // The folders of Resources that the game's managers load their prefabs from by type name (the popups, the
        // windows that the navigator opens, the in-game infos, the context menus), with the kind of prefab there.
        private static readonly Dictionary<string, Type> PrefabFolders = new Dictionary<string, Type>
        {
            { "Prefabs/UI/Notifications/", typeof(INotification) },
            { "Prefabs/UI/Windows/", typeof(BaseWindow) },
            { "Prefabs/UI/IngameInfos/", typeof(IngameInfo) },
            { "Prefabs/UI/ContextMenus/", typeof(ContextMenuBase) },
        };

        // The prefabs that the game loads: the engine's blank placeholder, inactive, carrying the component; each of
        // its serialized references is a blank part of the prefab (parts sit side by side under the prefab's root,
        // as lists lay out every child of theirs). The tool tips are named by their configs.
        private static void Prefabs()
        {
            foreach (var type in typeof(Bootstrap).Assembly.GetTypes())
            {
                foreach (var folder in PrefabFolders)
                {
                    if (!type.IsAbstract && !type.ContainsGenericParameters && folder.Value.IsAssignableFrom(type) && typeof(Component).IsAssignableFrom(type))
                    {
                        Prefab(folder.Key + type.Name, type);
                    }
                }
            }
            // A popup's close clip ends with its event to the popup; the video ads' notice's way out ends by removing it.
            Animator.BlankClipEvents = new[] { Tuple.Create("IsOpen", false, "OnCloseAnimFinished"), Tuple.Create("Out", true, "Destroy") };
            // The popups whose prefabs are saved active: a copy wakes at once, before its data comes.
            foreach (var popup in new[] { "PaintingPartNotification", "ChamberDecoNotification" })
            {
                Resources.Load<GameObject>("Prefabs/UI/Notifications/" + popup).SetActive(true);
            }
            // The swipe lists of the production and research windows show a few items a page.
            foreach (var window in new[] { "ProductionWindow", "ResearchWindow" })
            {
                foreach (var list in Resources.Load<GameObject>("Prefabs/UI/Windows/" + window).GetComponentsInChildren<GalsaNia.Quatatia.Helper.SwipeListConfig>(true))
                {
                    list.ItemsPerPage = 4;
                }
            }
            Prefab("Prefabs/UI/ToolTips/StandardToolTip", typeof(ToolTipView));
            Prefab("Prefabs/UI/ToolTips/ProductToolTip", typeof(ProductToolTip));
            // The advert's area, whose press triggers the advert drops.
            PrefabPart<EventTrigger>(Resources.Load<GameObject>("Prefabs/UI/Notifications/CrossPromotionNotification").transform, "Prefabs/UI/Notifications/CrossPromotionNotification/Advert");
            // The help bubble's animation holds the clip it bursts with.
            Resources.Load<PlayerHelpIngameInfo>("Prefabs/UI/IngameInfos/PlayerHelpIngameInfo").Animation.AddClip(new AnimationClip { name = "explodeAnim" }, "explodeAnim");
            // The construction window's list shows six plans a page, the upgrade window's list three upgrades.
            Resources.Load<GalsaNia.Quatatia.Modules.Construction.Scripts.ConstructionWindow>("Prefabs/UI/Windows/ConstructionWindow").SwipeListConfig.ItemsPerPage = 6;
            Resources.Load<GalsaNia.Quatatia.Modules.Upgrade.UpgradeWindow>("Prefabs/UI/Windows/UpgradeWindow").UpgradeView.SwipeListConfig.ItemsPerPage = 3;
            // The living place's context menu shows its upgrade view only when asked to.
            Resources.Load<GalsaNia.Quatatia.Modules.Family.LivingPlaceContextMenu>("Prefabs/UI/ContextMenus/LivingPlaceContextMenu").UpgradeView.gameObject.SetActive(false);
            // The job and working option menus' button prefab is the button it clicks, so that each copy is clicked on its own.
            foreach (var menu in new[] { "EmployeeChooseJobMenu", "ChooseWorkingOptionMenu" })
            {
                var button = Resources.Load<GalsaNia.Quatatia.Modules.Employees.Scripts.EmployeeChooseJobMenu>("Prefabs/UI/ContextMenus/" + menu).ButtonPrefab.GetComponent<GalsaNia.Quatatia.Input.Scripts.ContextMenuButton>();
                button.Button = button.gameObject.AddComponent<Button>();
            }
            // The repair window's slots take the equipment dropped on them, the window the equipment dropped on it.
            var repair = Resources.Load<GalsaNia.Quatatia.Modules.Repair.UI.RepairWindow>("Prefabs/UI/Windows/RepairWindow");
            var repairSlot = repair.EquipmentSlotsListConfig.Prefab.AddComponent<GalsaNia.Quatatia.Modules.Repair.DropOnRepairSlotHandler>();
            repairSlot.SlotViewModel = repairSlot.GetComponent<GalsaNia.Quatatia.Modules.Repair.EquipmentSlotViewModel>();
            repairSlot.Action = DropAction(repairSlot.gameObject, "AssignEquipmentToSlot");
            repair.DropHandler.Action = DropAction(repair.DropHandler.gameObject, "AssignEquipment");
            // The skill popup's swiped list shows a page of a few skills.
            Resources.Load<GalsaNia.Quatatia.Modules.Employees.Skills.Scripts.ChooseSkillNotification>("Prefabs/UI/Notifications/ChooseSkillNotification").SwipeListConfig.ItemsPerPage = 4;
            // The video ads' notice, saved active (a copy wakes at once): its handler, the buttons and texts it finds
            // by name, and the animator that plays its way out.
            const string notice = "AlvarioVideoAdNotification/AlvarioVideoAdNotification";
            var noticePrefab = Resources.Load<Animator>(notice).gameObject;
            foreach (var button in new[] { "btn_Close", "btn_Activate" })
            {
                PrefabPart<Button>(noticePrefab.transform, notice + "/" + button);
            }
            foreach (var text in new[] { "txt_Notification", "txt_Activate", "txt_Hint" })
            {
                PrefabPart<Text>(noticePrefab.transform, notice + "/" + text);
            }
            noticePrefab.AddComponent<global::Alvario.AlvarioVideoAdHandler>();
        }

        // The inventory's slots take what is dropped on them: a general slot equipment, a clothing slot a cloth or a dye.
        private static void SlotDrops(InventoryWidget inventory)
        {
            var general = inventory.InventorySlots.Prefab.AddComponent<DropEquipmentOnSlotHandler>();
            general.SlotViewModel = general.GetComponent<InventorySlotViewModel>();
            general.Action = DropAction(general.gameObject, "AssignEquipmentToSlot");
            var clothing = inventory.ClothingSlots.Prefab.AddComponent<DropClothingOnSlotHandler>();
            clothing.SlotViewModel = clothing.GetComponent<InventorySlotViewModel>();
            clothing.Action = DropAction(clothing.gameObject, "AssignEquipmentToSlot");
            clothing.ColorAction = DropAction(clothing.gameObject, "AssignDyeToSlot");
        }

        // A drop handler's action: the method of that name of the first behaviour at or above the object that has it.
        private static GalsaNia.Scripts.DI.BubblingAction DropAction(GameObject gameObject, string functionName)
        {
            var action = gameObject.AddComponent<GalsaNia.Scripts.DI.BubblingAction>();
            action.functionName = functionName;
            return action;
        }

        // How deep the references of a scene object or prefab are followed.
        private const int PartDepth = 8;

        private static void Prefab(string path, Type type)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab.GetComponent(type) == null)
            {
                prefab.SetActive(false);
                WirePrefab(prefab.AddComponent(type), prefab.transform, path, PartDepth, new Type[0]);
            }
        }

        // The view models that a component's lists make of their item prefab: the components among the type
        // arguments of its list providers (its base classes' too).
        private static Type[] ListItems(Component component)
        {
            var items = new List<Type>();
            var fields = new List<FieldInfo>();
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            foreach (var field in fields)
            {
                if (field.FieldType.IsGenericType && field.FieldType.Name.Contains("Provider"))
                {
                    items.AddRange(field.FieldType.GetGenericArguments().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract));
                }
            }
            return items.ToArray();
        }

        private static void WirePrefab(Component component, Transform root, string path, int depth, Type[] listItems)
        {
            var items = ListItems(component);
            listItems = items.Length > 0 ? items : listItems;
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (depth == 0 || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsInitOnly || field.GetValue(component) != null)
                {
                    continue;
                }
                var type = field.FieldType;
                Type carried;
                if (type == typeof(GameObject) && field.Name == "Prefab" && field.DeclaringType.Name.EndsWith("Config") && listItems.Length > 0)
                {
                    // A list's item: a prefab carrying the view models that the list's owner makes of it, and the
                    // binder its buttons' clicks find the view model with; it waits asleep in the prefab's copies.
                    var item = Resources.Load<GameObject>(path + "/" + field.Name);
                    var asleep = root.Find("ListItems") ?? PrefabPart<RectTransform>(root, path + "/ListItems");
                    asleep.gameObject.SetActive(false);
                    item.transform.SetParent(asleep, false);
                    if (item.GetComponent<GalsaNia.Core.DataBinding.Binder>() == null)
                    {
                        item.AddComponent<GalsaNia.Core.DataBinding.Binder>();
                    }
                    // The items a page of a swipe list shows, where the scene's list has its page size.
                    var swipeList = component as SwipeListConfig;
                    int perPage;
                    if (swipeList != null && PageSizes.TryGetValue(listItems[0], out perPage))
                    {
                        swipeList.ItemsPerPage = perPage;
                    }
                    foreach (var itemType in listItems)
                    {
                        WirePrefab(Filled(item.GetComponent(itemType) ?? item.AddComponent(itemType)), item.transform, path + "/" + field.Name, depth - 1, listItems);
                    }
                    field.SetValue(component, item);
                }
                else if (type == typeof(GameObject) && (PopupParts.TryGetValue(field.DeclaringType.Name + "." + field.Name, out carried) || PopupParts.TryGetValue(field.Name, out carried)))
                {
                    var part = (Component)Resources.Load(path + "/" + field.Name, carried);
                    part.transform.SetParent(root, false);
                    WirePrefab(part, root, path + "/" + field.Name, depth - 1, listItems);
                    field.SetValue(component, part.gameObject);
                }
                else if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
                {
                    var part = PrefabPart<RectTransform>(root, path + "/" + field.Name);
                    field.SetValue(component, type == typeof(GameObject) ? (object)part.gameObject : part);
                }
                else if ((type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Element(type).Assembly == typeof(Component).Assembly)
                    && (typeof(Component).IsAssignableFrom(Element(type)) || Element(type) == typeof(GameObject)))
                {
                    // An array of parts, or a list of the engine's parts, which the code indexes (a rating's five
                    // stars, each an image; a tile's borders); a list of the game's own parts starts empty.
                    var element = Element(type);
                    var parts = Array.CreateInstance(element, 5);
                    for (int i = 0; i < parts.Length; i++)
                    {
                        var part = element == typeof(GameObject) ? PrefabPart<Image>(root, path + "/" + field.Name + i).rectTransform : PrefabPart<RectTransform>(root, path + "/" + field.Name + i);
                        parts.SetValue(element == typeof(GameObject) ? part.gameObject : element.IsAbstract ? null : (object)(part.GetComponent(element) ?? part.gameObject.AddComponent(element)), i);
                    }
                    field.SetValue(component, type.IsArray ? parts : Activator.CreateInstance(type, parts));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    // An abstract reference (a layout group) holds a kind of it.
                    if (type.IsAbstract)
                    {
                        type = Array.Find(type.Assembly.GetTypes(), t => type.IsAssignableFrom(t) && !t.IsAbstract);
                        if (type == null)
                        {
                            continue;
                        }
                    }
                    var part = Filled((Component)Resources.Load(path + "/" + field.Name, type));
                    // A label or a picture sits in a panel of its own (its badge, its frame), which the code shows and hides.
                    part.transform.SetParent(part is Text || part is Image ? PrefabPart<RectTransform>(root, path + "/" + field.Name + "Panel") : root, false);
                    // A view model panel of a window (its details) holds its own parts.
                    WirePrefab(part, part is ViewModelBehavior ? part.transform : root, path + "/" + field.Name, depth - 1, listItems);
                    field.SetValue(component, part);
                }
            }
        }

        private static Type Element(Type collection)
        {
            return collection.IsArray ? collection.GetElementType() : collection.GetGenericArguments()[0];
        }

        // A part of a prefab: the engine's blank placeholder with the component, put under its parent.
        private static T PrefabPart<T>(Transform parent, string path) where T : Component
        {
            var part = Resources.Load<T>(path);
            part.transform.SetParent(parent, false);
            return part;
        }

        // A prefab is an asset, not a scene object: the engine's blank placeholder, carrying the component.
        private static void Prefab(Component owner, string name, Type component)
        {
            var field = owner.GetType().GetField(name);
            if (field != null)
            {
                field.SetValue(owner, ((Component)Resources.Load("Host/" + owner.GetType().Name + "/" + name, component)).gameObject);
            }
        }

        // Gives each unset serialized reference of a scene object a blank object of its type, and so on down
        // to a few levels; the engine's own components get their references set the same way. The parts sit side
        // by side under the scene object, as lists lay out every child of theirs; a list's item carries the view
        // models that the list's owner makes of it, with their parts.
        public static void Wire(Component component, int depth = PartDepth)
        {
            Wire(component, component.transform, depth, new Type[0]);
        }

        private static void Wire(Component component, Transform root, int depth, Type[] listItems)
        {
            if (depth == 0)
            {
                return;
            }
            var type = component.GetType();
            var engine = type.Assembly == typeof(Component).Assembly;
            var items = ListItems(component);
            listItems = items.Length > 0 ? items : listItems;
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((field.IsPublic || field.GetCustomAttribute<SerializeField>() != null) && !field.IsInitOnly && field.GetValue(component) == null)
                {
                    Type carried;
                    var carries = field.Name == "Prefab" && field.DeclaringType.Name.EndsWith("Config") ? listItems
                        : PopupParts.TryGetValue(field.DeclaringType.Name + "." + field.Name, out carried) || PopupParts.TryGetValue(field.Name, out carried) ? new[] { carried } : new Type[0];
                    var value = Blank(root, field.Name, field.FieldType, depth, carries, listItems);
                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                }
            }
            if (!engine)
            {
                return;
            }
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanWrite && property.CanRead && property.GetIndexParameters().Length == 0
                    && typeof(Component).IsAssignableFrom(property.PropertyType) && property.GetValue(component) == null)
                {
                    property.SetValue(component, Blank(root, property.Name, property.PropertyType, depth, new Type[0]));
                }
            }
        }

        // A progress bar of the scene fills its image, which it can do before it has woken; a product's picture
        // carries its tool tip's trigger; a drag source its DragObject; a paged list shows a page of a few items; a
        // button holds its caption as its first child and the binder that finds the view model it belongs to.
        private static Component Filled(Component part)
        {
            var bar = part as ProgressBar;
            if (bar != null)
            {
                bar.FillType = ProgressBarFillType.FillImage;
            }
            // A product's picture shows the product's tool tip when tapped.
            var productImage = part as ProductImage;
            if (productImage != null && productImage.GetComponent<ProductToolTipTrigger>() == null)
            {
                productImage.gameObject.AddComponent<ProductToolTipTrigger>().ProductImage = productImage;
            }
            // A tile that gives drag data (a list's item) is dragged by its DragObject.
            if (part is GalsaNia.Scripts.UI.IDragObjectDataProvider && part.GetComponent<GalsaNia.Scripts.UI.DragObject>() == null)
            {
                part.gameObject.AddComponent<GalsaNia.Scripts.UI.DragObject>();
            }
            var list = part as GalsaNia.Quatatia.Helper.PagedListConfig;
            if (list != null && list.ItemsPerPage == 0)
            {
                list.ItemsPerPage = 4;
            }
            var button = part as Button;
            if (button != null && button.GetComponent<GalsaNia.Core.DataBinding.Binder>() == null)
            {
                button.gameObject.AddComponent<GalsaNia.Core.DataBinding.Binder>();
            }
            if (button != null && button.transform.childCount == 0)
            {
                new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(button.transform, false);
            }
            return part;
        }

        private static object Blank(Transform root, string name, Type type, int depth, Type[] carries = null, Type[] listItems = null)
        {
            // An abstract reference (a layout group) holds a kind of it.
            if (type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                type = Array.Find(type.Assembly.GetTypes(), t => type.IsAssignableFrom(t) && !t.IsAbstract) ?? type;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract))
            {
                return null;
            }
            // A part under a canvas is a UI object.
            var child = root is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            child.SetActive(false);
            child.transform.SetParent(root);
            object value = child;
            if (type == typeof(Transform))
            {
                value = child.transform;
            }
            else if (type != typeof(GameObject))
            {
                var component = Filled(child.AddComponent(type));
                // The inventory panel holds its own slot lists, whose drops go up to it.
                Wire(component, component is InventoryWidget ? child.transform : root, depth - 1, listItems ?? new Type[0]);
                value = component;
            }
            foreach (var carried in carries ?? new Type[0])
            {
                // A list's item holds its own parts, which each copy of it has of its own.
                Wire(Filled(child.GetComponent(carried) ?? child.AddComponent(carried)), name == "Prefab" ? child.transform : root, depth - 1, new Type[0]);
            }
            if (carries != null && carries.Length > 0 && name == "Prefab")
            {
                // A list's item: the binder its buttons find their view model with.
                child.AddComponent<GalsaNia.Core.DataBinding.Binder>();
            }
            child.SetActive(true);
            return value;
        }
    }
}
