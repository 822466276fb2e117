// The host's part (Unity's player): builds the objects of the start scene that the game's scripts look for
// and runs frames. There are no scene files, so each serialized reference of a scene object that is not set
// gets a blank object of its type, as a scene would hold it; a prefab the scene refers to is the engine's blank
// placeholder carrying the components the game looks up in its copies.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Alvario.Modules.CrossPromotion2;
using Alvario.Modules.NewsLetter;
using Alvario.Scripts.Components;
using Alvario.Stonies.Modules.Hints;
using Alvario.Stonies.UI;
using GalsaNia.Assets.Quatatia.Helper;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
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
        public static Bootstrap CreateScene()
        {
            var bootstrapObject = new GameObject("Bootstrap");
            bootstrapObject.SetActive(false);
            bootstrapObject.AddComponent<UniWebMessageQueue>();
            bootstrapObject.AddComponent<LevelLoader>().Root = new GameObject("Levels").transform;
            bootstrapObject.AddComponent<WWWResourceLoader>();
            bootstrapObject.AddComponent<ResourcesResourceLoader>();
            bootstrapObject.AddComponent<AllResourcesResourceLoader>();
            Wire(bootstrapObject.AddComponent<NewsLetterModule>());
            var bootstrap = bootstrapObject.AddComponent<Bootstrap>();
            bootstrap.AmbientLoopAudioSource = new GameObject("AmbientLoop").AddComponent<AudioSource>();
            bootstrap.DefaultAudioSource = new GameObject("DefaultAudio").AddComponent<AudioSource>();
            bootstrapObject.SetActive(true);
            new GameObject("UICamera", typeof(Camera));
            // The UI's input dispatcher, which selects the buttons that popups add.
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            var loadingScreen = SceneObject<LoadingScreen>();
            // The button that ends the intro is hidden until the intro is there; its click event holds SkipIntro.
            loadingScreen.SkipButton.gameObject.SetActive(false);
            loadingScreen.SkipButton.onClick.AddListener(loadingScreen.SkipIntro);
            NotificationPrefabs();
            SceneObject<PopupManager>();
            SceneObject<HintManager>();
            SceneObject<SoundEnabler>();
            SceneObject<MenuButtons>();
            SceneObject<ActionButtons>();
            SceneObject<CrossPromotion2Module>();
            SceneObject<PinUIRenderManager>(PinPrefabs);
            // The canvases that pins and in-game infos are placed on, found by name.
            var infos = new GameObject("UI - Infos", typeof(RectTransform), typeof(Canvas));
            new GameObject("Pins", typeof(RectTransform), typeof(Canvas)).transform.SetParent(infos.transform, false);
            // The render components that mirror the park's entities are internal to the game's assembly.
            SceneObject(typeof(Bootstrap).Assembly.GetType("ParkRenderComponent", true), RenderPrefabs);
            SceneObject(typeof(Bootstrap).Assembly.GetType("GalsaNia.Quatatia.Modules.Agents.AgentRenderComponent", true), RenderPrefabs);

            return bootstrap;
        }

        // The player's click on a button.
        // Starts the game from the start scene as a new user would, who presses the loading screen's button after
        // the intro; true once all services are initialized and the loading screen is hidden.
        public static bool StartGame(TimeSpan timeout, Action<string> report)
        {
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

        private static T SceneObject<T>(Action<Component> prefabs = null) where T : Component
        {
            return (T)SceneObject(typeof(T), prefabs);
        }

        private static Component SceneObject(Type type, Action<Component> prefabs = null)
        {
            var gameObject = new GameObject(type.Name);
            gameObject.SetActive(false);
            var component = gameObject.AddComponent(type);
            if (prefabs != null)
            {
                prefabs(component);
            }
            Wire(component);
            gameObject.SetActive(true);
            return component;
        }

        // The base prefabs a render component instantiates for each entity and each visual element, with the
        // component the prefab carries: the link to the entity, the visual element holders.
        private static void RenderPrefabs(Component render)
        {
            Prefab(render, "GameObjectBasePrefab", typeof(GameEntityComponent));
            Prefab(render, "VisualElementBase", typeof(VisualElementComponent));
            Prefab(render, "BuildingVisualBase", typeof(VisualBuildingElementComponent));
        }

        // One pin prefab per base type: the object placed over its entity, and in it the pin that pops in and out.
        private static void PinPrefabs(Component component)
        {
            var manager = (PinUIRenderManager)component;
            manager.Prefabs = new List<StringGameObjectPair>();
            foreach (PinBaseType type in Enum.GetValues(typeof(PinBaseType)))
            {
                var prefab = Resources.Load<EntityInfoComponent>("Host/Pins/" + type).gameObject;
                var pin = PrefabPart<Pin>(prefab.transform, "Host/Pins/" + type + "/Pin");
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
        };

        // The popups' prefabs, which PopupManager loads from Resources "Prefabs/UI/Notifications/<type name>": the
        // engine's blank placeholder, inactive, carrying the notification; each of its serialized references is a
        // blank part of the prefab (parts sit side by side under the prefab's root, as lists lay out every child
        // of theirs).
        private static void NotificationPrefabs()
        {
            foreach (var type in typeof(Bootstrap).Assembly.GetTypes())
            {
                if (type.IsAbstract || type.ContainsGenericParameters || !typeof(INotification).IsAssignableFrom(type) || !typeof(Component).IsAssignableFrom(type))
                {
                    continue;
                }
                var path = "Prefabs/UI/Notifications/" + type.Name;
                var prefab = Resources.Load<GameObject>(path);
                if (prefab.GetComponent(type) == null)
                {
                    prefab.SetActive(false);
                    WirePrefab(prefab.AddComponent(type), prefab.transform, path, 5);
                }
            }
        }

        private static void WirePrefab(Component component, Transform root, string path, int depth)
        {
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (depth == 0 || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsInitOnly || field.GetValue(component) != null)
                {
                    continue;
                }
                var type = field.FieldType;
                Type carried;
                if (type == typeof(GameObject) && (PopupParts.TryGetValue(field.DeclaringType.Name + "." + field.Name, out carried) || PopupParts.TryGetValue(field.Name, out carried)))
                {
                    var part = (Component)Resources.Load(path + "/" + field.Name, carried);
                    part.transform.SetParent(root, false);
                    WirePrefab(part, root, path + "/" + field.Name, depth - 1);
                    field.SetValue(component, part.gameObject);
                }
                else if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
                {
                    var part = PrefabPart<RectTransform>(root, path + "/" + field.Name);
                    field.SetValue(component, type == typeof(GameObject) ? (object)part.gameObject : part);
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
                    var part = (Component)Resources.Load(path + "/" + field.Name, type);
                    part.transform.SetParent(root, false);
                    WirePrefab(part, root, path + "/" + field.Name, depth - 1);
                    field.SetValue(component, part);
                }
            }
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
                field.SetValue(owner, ((Component)Resources.Load("Host/" + name, component)).gameObject);
            }
        }

        // Gives each unset serialized reference of a scene object a blank object of its type, and so on down
        // to a few levels; the engine's own components get their references set the same way.
        public static void Wire(Component component, int depth = 3)
        {
            if (depth == 0)
            {
                return;
            }
            var type = component.GetType();
            var engine = type.Assembly == typeof(Component).Assembly;
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((field.IsPublic || field.GetCustomAttribute<SerializeField>() != null) && !field.IsInitOnly && field.GetValue(component) == null)
                {
                    var value = Blank(component, field.Name, field.FieldType, depth);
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
                    property.SetValue(component, Blank(component, property.Name, property.PropertyType, depth));
                }
            }
        }

        private static object Blank(Component owner, string name, Type type, int depth)
        {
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
            var child = new GameObject(name);
            child.SetActive(false);
            child.transform.SetParent(owner.transform);
            object value = child;
            if (type == typeof(Transform))
            {
                value = child.transform;
            }
            else if (type != typeof(GameObject))
            {
                var component = child.AddComponent(type);
                Wire(component, depth - 1);
                value = component;
            }
            child.SetActive(true);
            return value;
        }
    }
}
