// The host's part (Unity's player): builds the objects of the start scene that the game's scripts look for
// and runs frames. There are no scene files, so each serialized reference of a scene object that is not set
// gets a blank object of its type, as a scene would hold it.
using System;
using System.Reflection;
using System.Threading;
using Alvario.Modules.CrossPromotion2;
using Alvario.Modules.NewsLetter;
using Alvario.Stonies.Modules.Hints;
using Alvario.Stonies.UI;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Scripts;
using UnityEngine;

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
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            SceneObject<LoadingScreen>();
            SceneObject<PopupManager>();
            SceneObject<HintManager>();
            SceneObject<MenuButtons>();
            SceneObject<ActionButtons>();
            SceneObject<CrossPromotion2Module>();

            return bootstrap;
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

        private static T SceneObject<T>() where T : Component
        {
            var gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<T>();
            Wire(component);
            gameObject.SetActive(true);
            return component;
        }

        // Gives each unset serialized reference of a scene object a blank object of its type, and so on down
        // to a few levels; the engine's own components get their references set the same way.
        private static void Wire(Component component, int depth = 3)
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
