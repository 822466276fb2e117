/*
 * Builds Unity object hierarchies for game-object components and fills them with visual elements.
 * BuildObject reuses a child already named after the component ref, or else creates one at the
 * cell position with one child per visual object. For each element, CreateVisualObject then works
 * out a sprite name, preferring an entity module that supplies a skin, and passes the element to
 * the injected IVisualElementFactory. In the editor, editor components that hold the definitions
 * are added to the objects.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering
{
    public abstract class AbstractComponentFactory : IComponentFactory
    {
        protected IVisualElementFactory factory;

        public AbstractComponentFactory(IVisualElementFactory factory)
        {
            this.factory = factory;
        }

        public abstract void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref);

        public void CreateVisualObject(GameObject gameObject, bool flipped, VisualObjectDefinition visualObject, GameObjectComponentRef componentref, GameEntity entity)
        {
            // The editor component is added only once per object, so a reused object keeps its
            // first Subject.
            if (UnityEngine.Application.isEditor && gameObject.GetComponent<VisualObjectEditorComponent>() == null)
            {
                VisualObjectEditorComponent visualObjectEditorComponent = gameObject.AddComponent<VisualObjectEditorComponent>();
                visualObjectEditorComponent.Subject = visualObject;
            }

            foreach (VisualElementDefinition element in visualObject.elements)
            {
                // The provider is chosen only by componentref, never by element, so a matching
                // provider is asked for the name of every element of the object. Without a match,
                // GetSpriteName supplies the name.
                var entityBasedProvider = entity.GetModules<ISpriteNameProvider>().FirstOrDefault(provider => provider.ProvidesSkinNameForComponent(componentref));
                var spriteName = entityBasedProvider != null ? entityBasedProvider.GetSkinNameForComponent(componentref) : GetSpriteName(componentref, visualObject, element);

                factory.CreateVisualElement(gameObject, componentref.resourcePack, flipped, element, spriteName, element.suffix, entity);
            }
        }

        /// <summary>
        /// Uses the ref's skin when it is set, or the visual object id otherwise, then adds an
        /// underscore and the element suffix if there is one. An empty skin, id "bench" and suffix
        /// "top" give "bench_top".
        /// </summary>
        protected virtual string GetSpriteName(GameObjectComponentRef componentref, VisualObjectDefinition visualObject, VisualElementDefinition element)
        {
            string spriteName;

            if (string.IsNullOrEmpty(componentref.skin))
            {
                spriteName = visualObject.id;
            }
            else
            {
                spriteName = componentref.skin;
            }

            if (!string.IsNullOrEmpty(element.suffix))
            {
                spriteName = spriteName + "_" + element.suffix;
            }

            return spriteName;
        }
    }

    public class ObjectComponentFactory : AbstractComponentFactory
    {
        public ObjectComponentFactory(IVisualElementFactory factory) : base(factory) { }

        public override void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref)
        {
            // Flipping comes from the entity's spatial data. Cell.Empty gives the cell used to
            // position a newly created component object.
            BuildObject(gameObject, entity.Spatial.Flipped, component, componentref, GalsaNia.Core.Game.Cell.Empty, entity);
        }

        public GameObject BuildObject(GameObject gameObject, bool flipped, GameObjectComponentDefinition component, GameObjectComponentRef componentref, GalsaNia.Core.Game.Cell cell, GalsaNia.Core.Game.Entities.GameEntity entity)
        {
            // Only direct children are searched. On a match, elements are rebuilt only on
            // grandchildren named after a visual object id, so a visual object without such a
            // child gets nothing here.
            foreach (Transform t in gameObject.transform)
            {
                if (t.name == componentref.id)
                {
                    GameObject result = t.gameObject;

                    foreach (VisualObjectDefinition visualObject in component.visualObjects)
                    {
                        foreach (Transform ot in t)
                        {
                            if (ot.name == visualObject.id)
                            {
                                CreateVisualObject(ot.gameObject, flipped, visualObject, componentref, entity);
                            }
                        }
                    }

                    return result;
                }
            }

            // Cell Y maps to negative Z, so cell (3, 2) becomes local position (3, 0, -2).
            Vector3 localPosition = new Vector3(cell.X, 0f, -cell.Y);

            GameObject componentObject = new GameObject(componentref.id);

            if (UnityEngine.Application.isEditor && componentObject.GetComponent<GameObjectComponentEditorComponent>() == null)
            {
                GameObjectComponentEditorComponent editorComponent = componentObject.AddComponent<GameObjectComponentEditorComponent>();
                editorComponent.Subject = component;
            }

            componentObject.transform.parent = gameObject.transform;
            componentObject.transform.localPosition = localPosition;
            componentObject.transform.localRotation = Quaternion.identity;
            componentObject.transform.localScale	= Vector3.one;

            componentObject.isStatic = true;

            foreach (VisualObjectDefinition visualObject in component.visualObjects)
            {
                // Each visual object gets its own child at the component origin. The child is
                // named by the visual object's id, so a later call can find it through the reuse
                // path above.
                GameObject go = new GameObject(visualObject.id);
                go.transform.parent	= componentObject.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale	= Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                go.isStatic = true;

                CreateVisualObject(go, flipped, visualObject, componentref, entity);
            }

            return componentObject;
        }
    }
}
