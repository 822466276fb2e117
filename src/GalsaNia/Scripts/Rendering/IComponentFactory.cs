/*
 * Contract for building the visuals of one game-object component for an entity on a given Unity
 * object.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
    public interface IComponentFactory
    {
        void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref);
    }
}
