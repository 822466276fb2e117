/*
 * Renders park entities. It picks the component refs that fit an entity's renderer state and
 * builds them through registered component factories. It is also the IVisualElementFactory those
 * factories call back for each element. Elements are reused by child name or created from one of
 * two templates, and prefab elements are passed to TryToApplyPrefab. When a prefab has an
 * IVisualGameEntityBinding, its IVisualStateComponents are collected and updated on each
 * TimedUpdate. CustomizePrefab links an AutoAnimationController to the entity's AnimationModule.
 */
using System.Collections.Generic;
using UnityEngine;

using GalsaNia.Animations;
using GalsaNia.Scripts.Rendering;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;

internal class ParkRenderComponent : EntityRenderComponent, IVisualElementFactory
{
    /// <summary>
    /// Templates for new element objects: BuildingVisualBase is used for entities with an
    /// IPlacableModule, and VisualElementBase for all others.
    /// </summary>
    public GameObject VisualElementBase;
    public GameObject BuildingVisualBase;

    /// <summary>
    /// Set in Init, so it points to the last instance that was initialized.
    /// </summary>
    public static IVisualElementFactory Instance;

    /// <summary>
    /// Keyed by componentref.type. A ref whose type has no entry is skipped and builds nothing.
    /// </summary>
    private Dictionary<string, IComponentFactory> _componentFactories = new Dictionary<string, IComponentFactory>();
    private GameComponentRepository _gameComponentRepo;

    /// <summary>
    /// Each entry is updated on TimedUpdate. Entries for destroyed objects are removed the next
    /// time a bound prefab element is built, and the whole list is emptied in OnDestroy.
    /// </summary>
    private List<IVisualStateComponent> _visualStateComponents = new List<IVisualStateComponent>();

    protected override void Init()
    {
        base.Init();

        _gameComponentRepo = _serviceLocator.GetService<GameComponentRepository>();

        _componentFactories["object"] = new ObjectComponentFactory(this);
        _componentFactories["animatedobject"] = _componentFactories["object"];

        _layerName = "GameObject";

        Instance = this;
    }

    protected override void CustomizePrefab(GameObject instance, GalsaNia.Core.Game.Entities.GameEntity entity)
    {
        base.CustomizePrefab(instance, entity);

        // The controller can be on the instance itself or on any child.
        AutoAnimationController autoAnimController = instance.GetComponent<AutoAnimationController>() ?? instance.GetComponentInChildren<AutoAnimationController>();
        if (autoAnimController != null)
        {
            AnimationModule animationModule;
            // Reuses the entity's AnimationModule or adds a new one, so the controller always gets
            // a module.
            if (entity.HasModule<AnimationModule>())
            {
                animationModule = entity.GetModule<AnimationModule>();
            }
            else
            {
                animationModule = new AnimationModule();
                entity.AddModule(animationModule);
            }

            animationModule.SetController(autoAnimController);
            // The filter depends on the entity's data: animals come first, then pets, and
            // otherwise a simple filter is used. Every branch reads the Template id from
            // ParkObjectDataProvider, so the entity must have that module.
            if (entity.HasModule<AnimalDataProvider>())
            {
                autoAnimController.Initialize(
                    instance.GetComponentInChildren<SimpleMecanimAnimationPlayer>(),
                    _animationRepository.GetAnimationResourceProvider(entity.GetModule<ParkObjectDataProvider>().Template.id),
                    new AnimalAnimationFilter(entity.GetModule<AnimalDataProvider>(), GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>().Current.PathNetwork));
            }
            else if (entity.HasModule<PetsDataProvider>())
            {
                autoAnimController.Initialize(
                    instance.GetComponentInChildren<SimpleMecanimAnimationPlayer>(),
                    _animationRepository.GetAnimationResourceProvider(entity.GetModule<ParkObjectDataProvider>().Template.id),
                    new PetsAnimFilter(entity.GetModule<PetsDataProvider>(), GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>().Current.PathNetwork));
            }
            else
            {
                autoAnimController.Initialize(
                    instance.GetComponentInChildren<SimpleMecanimAnimationPlayer>(),
                    _animationRepository.GetAnimationResourceProvider(entity.GetModule<ParkObjectDataProvider>().Template.id),
                    new SimpleAutoAnimationFilter());
            }

            // The renderer must be a MeshRenderModule: otherwise the as-cast gives null and
            // GetStateInfo throws. The visual state is set before the animation is played, and
            // both run when both are given.
            var stateInfo = (entity.Renderer as MeshRenderModule).GetStateInfo(entity.Renderer.State);
            if (stateInfo.VisualState != null && stateInfo.VisualState != string.Empty)
            {
                animationModule.SetVisualState(stateInfo.VisualState, stateInfo.NextState, true);
            }
            if (stateInfo.Animation != null && stateInfo.Animation != string.Empty)
            {
                animationModule.PlayAnimation(stateInfo.Animation, stateInfo.NextState, false);
            }
        }
        else if (entity.HasModule<AnimationModule>())
        {
            entity.RemoveModules<AnimationModule>();
        }
    }

    protected override void RecreateVisuals(GameObject gameObject, GalsaNia.Core.Game.Entities.GameEntity entity)
    {
        // Set as soon as a ref matches the renderer state. The second pass, over refs with no
        // state, runs only when nothing matched. With refs for "open", "closed" and no state,
        // state "open" builds only the "open" ref, and state "broken" builds only the ref with no
        // state.
        bool fallback = false;

        var definition = entity.GetModule<GameObjectDefinition>();

        // An entity without a GameObjectDefinition gets no component visuals here.
        if (definition != null)
        {
            //search explicit definitions first
            foreach (var def in definition.Components)
            {
                if (def.state == entity.Renderer.State)
                {
                    var component = _gameComponentRepo.GetEntry(def.compref);
                    CreateComponent(gameObject, entity, component, def);
                    fallback = true;
                }
            }

            if (!fallback)
            {
                //if no matching state entry is found search for components with no state defined
                foreach (var def in definition.Components)
                {
                    if (def.state == null)
                    {
                        var component = _gameComponentRepo.GetEntry(def.compref);
                        CreateComponent(gameObject, entity, component, def);
                    }
                }
            }
        }
    }

    private void CreateComponent(GameObject gameObject, GalsaNia.Core.Game.Entities.GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref)
    {
        string type = componentref.type;

        if (_componentFactories.ContainsKey(type))
        {
            _componentFactories[type].CreateComponent(gameObject, entity, component, componentref);
        }
    }

    /// <summary>
    /// Component factories call this once per element. The child is named spriteName followed by
    /// suffix, so looking it up and creating it must use the same pair of values.
    /// </summary>
    public void CreateVisualElement(GameObject gameObject, string resourcePack, bool flipped, VisualElementDefinition element, string spriteName, string suffix, GalsaNia.Core.Game.Entities.GameEntity entity)
    {
        GameObject prebuildInstance = null; //building world objects instantiated at edit time

        foreach (Transform t in gameObject.transform)
        {
            if (t.name == spriteName + suffix)
            {
                prebuildInstance = t.gameObject;
                // A reused child must have a VisualElementComponent. Its VisualElement stays as it
                // was and is not replaced with element, and setting Flipped already refreshes it.
                VisualElementComponent component = prebuildInstance.GetComponent<VisualElementComponent>();
                component.Flipped = flipped;
                component.Refresh();
                break;
            }
        }
        
   
        
        if (prebuildInstance == null)
        {            
            if(entity.HasModule<IPlacableModule>())
            {
                prebuildInstance = GameObject.Instantiate (BuildingVisualBase) as GameObject;
            }
            else
            {
                prebuildInstance = GameObject.Instantiate(VisualElementBase) as GameObject;
            }

            prebuildInstance.name = spriteName + suffix;
            prebuildInstance.transform.parent = gameObject.transform;
            
            VisualElementComponent component = prebuildInstance.GetComponent<VisualElementComponent>();
            // Flipped is set before VisualElement, so the Refresh in its setter finds no element
            // and does nothing. The Refresh call after that applies the position and offsets.
            component.Flipped = flipped;
            component.VisualElement = element;
            component.Refresh();


            if (UnityEngine.Application.isEditor && prebuildInstance.GetComponent<VisualElementEditorComponent>() == null)
            {
                VisualElementEditorComponent editorComponent = prebuildInstance.AddComponent<VisualElementEditorComponent>();
                editorComponent.Subject = element;
            }

        }
        
        if (element.type == "prefab")
        {
            TryToApplyPrefab(prebuildInstance, spriteName, resourcePack, entity);

            // Components are collected only from prefabs that hold an IVisualGameEntityBinding,
            // and inactive children are included.
            if(prebuildInstance.GetComponentInChildren<IVisualGameEntityBinding>() != null)
            {
                var visualStateComponents = prebuildInstance.GetComponentsInChildren<IVisualStateComponent>(true);

                // A destroyed Unity object equals null only through UnityEngine.Object's ==
                // operator, so each entry is cast before the check. This removes components whose
                // objects were destroyed.
                _visualStateComponents.RemoveAll(c => c is UnityEngine.Object && (UnityEngine.Object)c == null);

                if (visualStateComponents != null && visualStateComponents.Length > 0)
                {
                    // Rebuilding the same element skips components already collected, so each
                    // component is updated once per tick.
                    foreach (var visualStateComponent in visualStateComponents)
                    {
                        if (!_visualStateComponents.Contains(visualStateComponent))
                        {
                            _visualStateComponents.Add(visualStateComponent);
                        }
                    }
                }
            }            
        }
    }

    public override bool TimedUpdate(float dtime)
    {
        // The base update runs first, then every collected component checks its flags again. The
        // base result is returned unchanged.
        var result = base.TimedUpdate(dtime);
            
        foreach(IVisualStateComponent component in _visualStateComponents)
        {
            component.UpdateVisualState();
        }

        return result;
    }

    private void OnDestroy()
    {
        _visualStateComponents.Clear();
    }
}
