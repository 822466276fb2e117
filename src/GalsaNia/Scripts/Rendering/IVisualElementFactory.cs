/*
 * Builds a visual element on a given game object for an entity from a resource pack, an element
 * definition, a sprite name and a suffix, optionally flipped.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
    public interface IVisualElementFactory
    {
        void CreateVisualElement(GameObject gameObject, string resourcePack, bool flipped, VisualElementDefinition element, string spriteName, string suffix,
                                 GameEntity entity);
    }
}
