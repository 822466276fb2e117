using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using GalsaNia.Assets.Quatatia.Helper;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.Batches;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.UI;

namespace Quatatia.Tests.Game
{
    // What the tests of the game's classes share on top of GameServices: the server's data extended before the
    // services read it, services initialized one after the other as the game's initializer takes them (the
    // updater ticked each frame, as Bootstrap.Update does), the player's press on a popup's button, and the lazy
    // batch sent and answered.
    internal static class Play
    {
        // What earlier games leave in static state: Loca and Const keep the first locator's services, and a
        // started game's Bootstrap stays a listener of the log after its scene is gone (the player's process
        // would end with it), turning any logged exception into the old game's error handling.
        public static void ForgetEarlierGames()
        {
            foreach (var type in new[] { typeof(Loca), typeof(Const) })
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                {
                    field.SetValue(null, null);
                }
            }
            typeof(Application).GetField("logMessageReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public static void Add(JsonNode list, string json)
        {
            list.AsArray().Add(JsonNode.Parse(json));
        }

        public static void Initialize(GameServices game, params object[] services)
        {
            foreach (IInitializable service in services)
            {
                service.Initialize();
                RunUntil(game, () => service.IsInitialized);
            }
        }

        public static void RunUntil(GameServices game, Func<bool> condition)
        {
            var updater = game.Get<IUpdater>();
            game.RunUntil(() =>
            {
                updater.Update(Time.deltaTime);
                return condition();
            });
        }

        // The popups the game asks for from now on.
        public static List<ShowPopupMessage> Popups(GameServices game)
        {
            var popups = new List<ShowPopupMessage>();
            game.Get<IMessageBus>().Subscribe<ShowPopupMessage>(popups.Add);
            return popups;
        }

        // The player presses the popup's button (the first one: yes, ok).
        public static void Press(ShowPopupMessage popup, int button = 0)
        {
            var pressed = popup.Buttons.ElementAt(button);
            pressed.Notification = new Shown();
            pressed.OnUIButtonClicked(null);
        }

        public static void SendBatch(GameServices game)
        {
            var batches = game.Get<IBatchManager>();
            batches.LazyBatch.Execute();
            RunUntil(game, () => !batches.BatchesPending);
        }

        // The parts of the start scene that the park's objects reach for (Host.CreateScene builds them for the
        // program): Bootstrap's instance, the main camera, the canvas of pins and in-game infos, the pins' manager
        // with a blank prefab per pin type, and the warehouse widget's target for products flying in.
        public static void Scene()
        {
            // Bootstrap's instance, not awake (its services are the test's): the game's random numbers.
            var bootstrap = new GameObject("Bootstrap");
            bootstrap.SetActive(false);
            typeof(Bootstrap).GetProperty("Instance").SetValue(null, bootstrap.AddComponent<Bootstrap>());
            typeof(Bootstrap).GetProperty("Random").SetValue(Bootstrap.Instance, new System.Random(1));

            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            var infos = new GameObject("UI - Infos", typeof(RectTransform), typeof(Canvas));
            new GameObject("Pins", typeof(RectTransform), typeof(Canvas)).transform.SetParent(infos.transform, false);

            var pinsObject = new GameObject("PinUIRenderManager", typeof(RectTransform));
            pinsObject.SetActive(false);
            var pins = pinsObject.AddComponent<PinUIRenderManager>();
            pins.RootCanvasRect = (RectTransform)pinsObject.transform;
            pins.PinLayer = pinsObject.transform;
            pins.Sprites = new List<Sprite>();
            pins.Prefabs = new List<StringGameObjectPair>();
            foreach (PinBaseType type in Enum.GetValues(typeof(PinBaseType)))
            {
                // Prefabs are assets, not scene objects: the engine's blank placeholders with their components.
                var path = "Tests/Pins/" + type;
                var prefab = Resources.Load<EntityInfoComponent>(path).gameObject;
                var pin = Part<Pin>(prefab.transform, path + "/Pin");
                pin.gameObject.AddComponent<AppearingEffects>();
                pin.BaseImage = Part<Image>(pin.transform, path + "/Pin/Base");
                pin.IconImage = Part<Image>(pin.transform, path + "/Pin/Icon");
                pins.Prefabs.Add(new StringGameObjectPair { key = type.ToString(), gameObject = prefab });
            }
            pinsObject.SetActive(true);

            // Closed (its animator not running), the warehouse takes flying products at its single drop target.
            var warehouse = new GameObject("Warehouse", typeof(Animator));
            warehouse.SetActive(false);
            WarehouseWidget.Instance = warehouse.AddComponent<WarehouseWidget>();
            typeof(WarehouseWidget).GetField("_animator", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(WarehouseWidget.Instance, warehouse.GetComponent<Animator>());
            WarehouseWidget.STATIC_DROP_TARGET = new GameObject("Drop").transform;
        }

        private static T Part<T>(Transform parent, string path) where T : Component
        {
            var part = Resources.Load<T>(path);
            part.transform.SetParent(parent, false);
            return part;
        }

        // The popup as the popup manager shows it; the button closes it.
        private class Shown : INotification
        {
            public PopupManager Manager { get; set; }
            public void SetData(INotificationData data) { }
            public INotificationData GetData() { return null; }
            public void Close() { }
            public void Open() { }
            public void AddButtons(IEnumerable<NotificationButton> buttons) { }
        }
    }
}
