// Stand-in for the Unity extension-method helpers the scripts call (UniExtensions and the UnityEngine-namespace extensions).
using System.Collections.Generic;
using UnityEngine;

namespace UniExtensions
{
    public static class UniExtensionMethods
    {
        public static IEnumerable<Transform> Children(this Transform transform)
        {
            var list = new List<Transform>();
            foreach (Transform child in transform) list.Add(child);
            return list;
        }

        public static void SetLayer(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform) child.gameObject.SetLayer(layer);
        }
    }
}

namespace UnityEngine
{
    public static class UnityExtensionMethods
    {
        // The children leave the parent at once (its callers fill it afresh or look for the next child in it
        // right away); the objects themselves go at the end of the frame.
        public static void DestroyChildren(this Transform transform)
        {
            var children = new List<GameObject>();
            foreach (Transform child in transform) children.Add(child.gameObject);
            foreach (var child in children)
            {
                child.transform.SetParent(null, false);
                Object.Destroy(child);
            }
        }

        public static void SetActiveWithCheck(this GameObject gameObject, bool active)
        {
            if (gameObject.activeSelf != active) gameObject.SetActive(active);
        }

        public static T GetComponentInParents<T>(this Transform transform) where T : Component
        {
            for (var current = transform.parent; current != null; current = current.parent)
            {
                var component = current.GetComponent<T>();
                if (component != null) return component;
            }
            return null;
        }

        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float rad = degrees * Mathf.Deg2Rad, sin = Mathf.Sin(rad), cos = Mathf.Cos(rad);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }
    }
}
