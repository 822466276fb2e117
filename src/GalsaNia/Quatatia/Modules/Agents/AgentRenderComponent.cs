/*
 * Renders agent entities in the Unity scene and drives them each tick. When a prefab instance is
 * customised, its skinned mesh material is copied, handed to the colour scheme and clothing
 * modules, and baked with the mesh; then animation, the agent module's controller and sound
 * source, and the world position are set up. Component definitions are routed by their type string
 * through a factory table filled in Init. Each timed update walks the child transforms, advances
 * every AgentModule and adds or removes an idle particle effect for each actor, tracking these
 * effects in a dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Rendering;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Park;
using Alvario.Extensions;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
	class AgentRenderComponent : EntityRenderComponent, IVisualElementFactory, IActorFactoryConfig
	{
		/// <summary>
		/// Template cloned by CreateVisualElement for every visual element; it must carry a
		/// VisualElementComponent, because that lookup is used without a null check.
		/// </summary>
		public GameObject VisualElementBase;
		/// <summary>
		/// Palettes filled in the inspector; the IList properties below return these same list
		/// objects, so changes made through them show up here.
		/// </summary>
		public List<Color> _HairColors = new List<Color>();
		public List<Color> _SkinColors = new List<Color>();
		public List<Color> _ClothColors = new List<Color>();
		public List<Color> _ShoeColors = new List<Color>();
		public List<Color> _AccessoryColors = new List<Color>();
		public List<DyeInfo> _DyeColors = new List<DyeInfo>();

		/// <summary>
		/// Templates, not live effects: the first is cloned under each idle actor by
		/// SetSleepEffect, the second under an actor in AddGameEntityComponents.
		/// </summary>
		public ParticleSystem FXDudeHasNothingToDo;
		public ParticleSystem FXDudeFriendHighlighting;

		public IList<Color> HairColors
		{
			get { return _HairColors; }
		}

		public IList<Color> SkinColors
		{
			get { return _SkinColors; }
		}

		public IList<Color> ClothColors
		{
			get { return _ClothColors; }
		}

		public IList<Color> ShoeColors
		{
			get { return _ShoeColors; }
		}

		public IList<Color> AccessoryColors
		{
			get { return _AccessoryColors; }
		}

		public IList<DyeInfo> DyeColors
		{
			get { return _DyeColors; }
		}

		/// <summary>
		/// Keyed by GameObjectComponentRef.type; Init registers only "agent", and CreateComponent
		/// skips any type that has no entry here.
		/// </summary>
		private readonly Dictionary<string, IComponentFactory> _componentFactories = new Dictionary<string, IComponentFactory>();
		private GameComponentRepository _gameComponentRepo;
		/// <summary>
		/// Cast to int and written to playbackSpeed, so selection plays at 1 and deselection sets 3
		/// just before stopping.
		/// </summary>
		private enum ParticleSpeed
		{
			standard = 1,
			deselected = 3
		}

		/// <summary>
		/// Expects the renderer to be a MeshRenderModule and at least one ParticleSystem under the
		/// prefab; the true flag lets First find an inactive system so it can be switched back on.
		/// </summary>
		public static void OnEmployeeSelected(GameEntity entity)
		{
			GameObject gameObject = (entity.Renderer as MeshRenderModule).PrefabInstance;

			ParticleSystem ps = gameObject.GetComponentsInChildren<ParticleSystem>(true).First();
			ps.gameObject.SetActive(true);
			ps.playbackSpeed = (int)ParticleSpeed.standard;
			ps.Play();
		}

		/// <summary>
		/// Returns quietly when the entity has no mesh renderer, unlike OnEmployeeSelected.
		/// </summary>
		public static void OnEmployeeDeselected(GameEntity entity)
		{
			var meshRenderModule = entity.Renderer as MeshRenderModule;
			if (meshRenderModule == null)
				return;

			var gameObject = meshRenderModule.PrefabInstance;
			ParticleSystem ps = gameObject.GetComponentsInChildren<ParticleSystem>(true).First();
			if (ps == null)
				return;

			ps.gameObject.SetActive(false);
			ps.playbackSpeed = (int)ParticleSpeed.deselected;
			ps.Stop();
		}

		/// <summary>
		/// Registers this component as the ActorFactory configuration and fetches the repository
		/// that RecreateVisuals reads component definitions from.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			ActorFactory.SetFactoryConfig(this);

			_gameComponentRepo = _serviceLocator.GetService<GameComponentRepository>();

			_componentFactories["agent"] = new ObjectComponentFactory(this);
			_layerName = "Agent";
		}

		/// <summary>
		/// Every child entity with an AgentModule drops its current job before the base class
		/// handles the switch; children without a GameEntityComponent are skipped.
		/// </summary>
		protected override void OnParkSwitched(ParkSwitchedMessage obj)
		{
			foreach (Transform child in transform)
			{
				GameEntityComponent component = child.gameObject.GetComponent<GameEntityComponent>();
				if (component != null)
				{
					GameEntity entity = component.GameEntity;
					if (entity.HasModule<AgentModule>())
					{
						entity.GetModule<AgentModule>().CancelCurrentJob();
					}
				}
			}

			base.OnParkSwitched(obj);
		}

		/// <summary>
		/// Only the first GameObjectDefinition is used, and only those component refs whose state
		/// equals the renderer's current state are built.
		/// </summary>
		protected override void RecreateVisuals(GameObject gameObject, GameEntity entity)
		{
			GameObjectDefinition definition = entity.GetModules<GameObjectDefinition>().FirstOrDefault();
			if (definition != null)
			{
				foreach (GameObjectComponentRef componentref in definition.Components)
				{
					if (componentref.state == entity.Renderer.State)
					{
						GameObjectComponentDefinition component = _gameComponentRepo.GetEntry(componentref.compref);
						CreateComponent(gameObject, entity, component, componentref);
					}
				}
			}
		}

		private void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref)
		{
			string type = componentref.type;
			if (_componentFactories.ContainsKey(type))
			{
				_componentFactories[type].CreateComponent(gameObject, entity, component, componentref);
			}
		}

		/// <summary>
		/// Flipped and VisualElement are set before Refresh so the refresh sees them; elements of
		/// type "prefab" then also get a prefab applied.
		/// </summary>
		public void CreateVisualElement(GameObject gameObject, string resourcePack, bool flipped, VisualElementDefinition element, string spriteName, string suffix, GameEntity entity)
		{
			GameObject visualElementObject = Instantiate(VisualElementBase);
			visualElementObject.name = spriteName;
			visualElementObject.transform.parent = gameObject.transform;
			VisualElementComponent visualElementComponent = visualElementObject.GetComponent<VisualElementComponent>();
			visualElementComponent.Flipped = flipped;
			visualElementComponent.VisualElement = element;
			visualElementComponent.Refresh();

			if (Application.isEditor)
			{
				VisualElementEditorComponent visualElementEditorComponent = visualElementObject.AddComponent<VisualElementEditorComponent>();
				visualElementEditorComponent.Subject = element;
			}

			if (element.type == "prefab")
			{
				TryToApplyPrefab(visualElementObject, spriteName, resourcePack, entity);
			}
		}

		protected override void CustomizePrefab(GameObject instance, GameEntity entity)
		{
			base.CustomizePrefab(instance, entity);

			SkinnedMeshRenderer r = instance.GetComponentInChildren<SkinnedMeshRenderer>();
			var mat = r.sharedMaterial;
			// A new Material copy is made so that the shader change and colours do not alter the
			// shared material other instances use; this one copy goes to the colour scheme, the
			// clothing module and MeshBake.
			mat = new Material(mat);
			mat.shader = Shader.Find("KA Base/Dude");

			if (entity.HasModule<ColorSchemeModule>())
			{
				ColorSchemeModule swap = entity.GetModule<ColorSchemeModule>();
				swap.ColorableMaterial = mat;
			}

			if (entity.HasModule<ClothingModule>())
			{
				entity.GetModule<ClothingModule>().Material = mat;
			}

			if (entity.HasModule<AttachmentModule>())
			{
				entity.GetModule<AttachmentModule>().SetAnimationRepository(_animationRepository);
			}

			if (entity.HasModule<EmployeeDataProvider>())
			{
				var employee = entity.GetModule<EmployeeDataProvider>();
				if (employee.Data.Parts != null)
				{
					ActorFactory.CustomizeVariantWithPartNames(instance, employee.Data.GetBodyParts());
				}

				// Called even when there is no ClothingModule; the method then returns at once.
				UpdateClothingMaterials(employee, entity.GetModule<ClothingModule>());

				var colorSchemeModule = entity.GetModule<ColorSchemeModule>();
				if (colorSchemeModule != null)
				{
					// OriginalHairColor works as a marker, so the hair is desaturated and
					// brightened only once for life phase 4 and up; the 1.5 factor scales all four
					// channels of the Unity Color, alpha included.
					if (!colorSchemeModule.OriginalHairColor.HasValue && employee.Data.LifePhase >= 4)
					{
						var originalHairColor = entity.GetModule<ColorSchemeModule>().HairColor.ChangeSaturation(0.2f) * 1.5f;
						entity.GetModule<ColorSchemeModule>().HairColor = originalHairColor;
						colorSchemeModule.OriginalHairColor = originalHairColor;
					}
				}
			}

			// Based on the color scheme module data, the color schemes will be applied in mesh baking
			ActorFactory.MeshBake(instance, mat);

			AutoAnimationController avc = instance.GetComponent<AutoAnimationController>();

			if (avc != null)
			{
				// The provider name is the part of the instance name before the first underscore
				// plus "_anim", e.g. "dude_01" gives "dude_anim"; a HumanActorController must sit
				// on the root whenever an AutoAnimationController does.
				IAnimationResourceProvider provider = _animationRepository.GetAnimationResourceProvider(instance.name.Split('_').First() + "_anim");
				HumanActorController actor = instance.GetComponent<HumanActorController>();

				avc.Initialize(actor.GetAutoAnimationPlayer(), provider, new SimpleAutoAnimationFilter());
				actor.SetVisualState("default", null);
			}

			if (entity.HasModule<AgentModule>())
			{
				AgentModule module = entity.GetModule<AgentModule>();
				module.Controller = instance.GetComponentInChildren<HumanActorController>();
				module.SoundSource = instance.GetComponentInChildren<AudioSource>();
			}

			// Spatial Y maps to negative world Z on the ground plane, e.g. spatial (3, 5) gives
			// (3, 0, -5).
			instance.transform.position = new Vector3(entity.Spatial.X, 0, -entity.Spatial.Y);
		}

		private void UpdateClothingMaterials(EmployeeDataProvider data, ClothingModule module)
		{
			if (data == null || module == null)
				return;

			// All three slots are reset to Leaf first, so any slot with no equipped clothing ends
			// as Leaf; when two items share a type, the later inventory slot wins.
			module.ChangeClothingMaterial(ClothingType.Cloth, ClothigMaterial.Leaf);
			module.ChangeClothingMaterial(ClothingType.Accessory, ClothigMaterial.Leaf);
			module.ChangeClothingMaterial(ClothingType.Shoe, ClothigMaterial.Leaf);

			foreach (var slot in data.Data.Inventory.Slots)
			{
				if (slot.Equipment != null && slot.Equipment.Template.HasExtensionData<IClothingTemplate>())
				{
					var extensionData = slot.Equipment.Template.GetExtensionData<IClothingTemplate>();
					module.ChangeClothingMaterial(extensionData.ClothingType, extensionData.ClothigMaterial);
				}
			}
		}

		/// <summary>
		/// Wires the controller and sound source as CustomizePrefab does; the highlight effect is
		/// added only while viewing a friend's instance, with a visiting friend who is not
		/// view-only.
		/// </summary>
		protected override void AddGameEntityComponents(GameEntity entity, GameObject o)
		{
			base.AddGameEntityComponents(entity, o);

			if (entity.HasModule(typeof(AgentModule)))
			{
				AgentModule module = entity.GetModule<AgentModule>();
				module.Controller = o.GetComponentInChildren<HumanActorController>();
				module.SoundSource = o.GetComponentInChildren<AudioSource>();

				var employee = entity.GetModule<EmployeeDataProvider>();
				var dude = o.GetComponentInChildren<HumanActorController>();

				if (employee == null || dude == null)
					return;

				if (_instanceManager.Current == _instanceManager.Friend && ServiceLocator.Instance.GetService<IFriendsManager>().Visits.GetVisitingFriend() != null && !ServiceLocator.Instance.GetService<IFriendsManager>().Visits.GetVisitingFriend().ViewOnly)
					module.FriendHighlighting = Instantiate(FXDudeFriendHighlighting, dude.transform, false);
			}

		}

		/// <summary>
		/// Agents are advanced before the base update runs, and the base result is passed through.
		/// </summary>
		public override bool TimedUpdate(float dtime)
		{
			UpdateAgents(dtime);
			return base.TimedUpdate(dtime);
		}

		private void UpdateAgents(float dtime)
		{
			foreach (Transform child in transform)
			{
				GameEntityComponent component = child.gameObject.GetComponent<GameEntityComponent>();
				if (component == null)
				{
					continue;
				}

				GameEntity entity = component.GameEntity;
				AdvanceAgent(entity, child.gameObject, dtime);

				var employee = entity.GetModule<EmployeeDataProvider>();
				var dude = component.gameObject.GetComponentInChildren<HumanActorController>();

				// While the friend instance is shown, agents still advance but their idle effects
				// are left as they are.
				if (employee == null || dude == null || _instanceManager.Current == _instanceManager.Friend)
					continue;

				SetSleepEffect(employee, dude);
			}
		}

		/// <summary>
		/// At most one idle effect per actor: the key check in SetSleepEffect blocks a second clone
		/// and drives removal.
		/// </summary>
		private Dictionary<HumanActorController, ParticleSystem> _instantiatedParticleSystems = new Dictionary<HumanActorController, ParticleSystem>();

		/// <summary>
		/// An employee counts as idle only with no assignment, not assigned, not working, not
		/// selected and not walking to an assignment; any other state destroys an existing effect.
		/// </summary>
		private void SetSleepEffect(EmployeeDataProvider employee, HumanActorController hac)
		{
			if (employee.CurrentAssignment == null && !employee.IsAssigned && !employee.IsWorking && !employee.Selected && !employee.WalkingToAssignment)
			{
				if (_instantiatedParticleSystems.ContainsKey(hac))
				{
					return;
				}

				var sleepEffect = Instantiate(FXDudeHasNothingToDo, hac.transform, false);
				_instantiatedParticleSystems.Add(hac, sleepEffect);
			}
			else
			{
				if (!_instantiatedParticleSystems.ContainsKey(hac))
				{
					return;
				}

				Destroy(_instantiatedParticleSystems[hac].gameObject);
				_instantiatedParticleSystems.Remove(hac);
			}
		}

		/// <summary>
		/// Entities without an AgentModule are skipped.
		/// </summary>
		private void AdvanceAgent(GameEntity entity, GameObject gameObject, float dtime)
		{
			AgentModule module = entity.GetModule<AgentModule>();
			if (module != null)
			{
				module.Advance(dtime);
			}
		}
	}
}
