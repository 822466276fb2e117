using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Returns the game object's T, adding one first when it has none.
        /// </summary>
        public static T AddMissingComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
