/*
 * Builds a standalone Unity object that shows a game object definition in the UI. It gets the
 * definition and component repositories from the service locator and creates a new entity with a
 * simple spatial module and a mesh render module. The park object factory then attaches the
 * definition's components to a new static object. Visual elements under that object are moved to
 * its origin before it is returned.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Rendering;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using UnityEngine;

namespace GalsaNia.Scripts.UI
{
	public static class UIGameEntityRenderer
	{
		public static GameObject CreateGameObject(string type, string id)
		{
			var services = ServiceLocator.Instance;
			var defRepo = services.GetService<IGameObjectDefinitionRepositoryManager>();
			var compRepo = services.GetService<GameComponentRepository>();

			var entity = new GameEntity();
			entity.Spatial = new SimpleSpatialModule(entity);
			entity.Renderer = new MeshRenderModule(services.GetService<IMessageBus>());

			var def = defRepo.GetGameObjectDefinition(type, id);
			
			var parkFactory = new ObjectComponentFactory(ParkRenderComponent.Instance);
			var go = new GameObject("ui." + type + "." + id);
			go.isStatic = true;
			var goComponent = go.AddComponent<GameEntityComponent>();
			goComponent.GameEntity = entity;

			foreach (var component in def.Components)
			{
				// Only stateless components of type "object" are built, and every other component
				// is skipped.
				if (component.state == null && component.type == "object")
				{
					parkFactory.CreateComponent(go, entity, compRepo.GetEntry(component.compref), component);	
				}
			}

			var visualElementComponents = go.GetComponentsInChildren<VisualElementComponent>();
			foreach (var component in visualElementComponents)
			{
				// Zeroing each visual element's local offset keeps the model at the root's origin,
				// so a camera placed relative to the root frames it.
				component.transform.localPosition = Vector3.zero;
			}

			return go;
		}
	}
}
