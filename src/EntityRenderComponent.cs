/*
 * Keeps one Unity GameObject per game entity on a single render layer in step with entity messages
 * from the message bus. Added entities are queued and built on the next updater tick, while moves,
 * rotations, flips, state changes and deformations update or rebuild the visuals of an object
 * already built. Visual content comes from prefabs: if the prefab repository already holds one it
 * is applied at once; otherwise the object waits in a per-name list until a resource message from
 * the repository arrives. Derived classes supply the visuals by overriding RecreateVisuals, whose
 * base version adds nothing, and can add components, customise prefabs and change how transforms
 * are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnimationsSystem;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Animations;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Animations;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Resource;
using Galsania.Quatatia.Helper.Assets;
using UnityEngine;

internal class EntityRenderComponent : MonoBehaviour, IUpdatable
{
    protected IMessageBus _eventBus;
    protected AnimationRepository _animationRepository;
    private IResourceManager _resourceManager;
    private PrefabRepository _prefabRepo;
    protected IServiceLocator _serviceLocator;
    protected string _layerName;
    protected IInstanceManager _instanceManager;
    private IGameObjectPool _gameObjectPool;
    /// <summary>
    /// Entities waiting to be built on the next TimedUpdate; RemoveGameEntity also drops them from
    /// here, so an entity added and removed before that tick never gets an object.
    /// </summary>
    private readonly List<GameEntity> _toAdd = new List<GameEntity>();

    /// <summary>
    /// Objects waiting for a prefab, keyed by resource name; several objects can wait on the same
    /// name and are all served by one matching ResourceMessage.
    /// </summary>
    private readonly Dictionary<string, List<GameObject>> _gameObjectsWaitingForPrefab =
        new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// One GameObject per rendered entity; AddGameEntity skips entities already present, so a
    /// duplicate add does nothing.
    /// </summary>
    private Dictionary<GameEntity, GameObject> _objectsByEntity = new Dictionary<GameEntity, GameObject>();
    public GameObject GameObjectBasePrefab;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Runs from Awake, so every subscription and the updater registration exist before the first
    /// message or tick. The layer name decides which entities this component renders; only entities
    /// whose renderer layer equals it are built.
    /// </summary>
    protected virtual void Init()
    {
        _serviceLocator = ServiceLocator.Instance;

        _animationRepository = _serviceLocator.GetService<AnimationRepository>();
        _prefabRepo = _serviceLocator.GetService<PrefabRepository>();
        _resourceManager = _serviceLocator.GetService<IResourceManager>();

        _instanceManager = _serviceLocator.GetService<IInstanceManager>();
        _gameObjectPool = _serviceLocator.GetService<IGameObjectPool>();

        _eventBus = _serviceLocator.GetService<IMessageBus>();
        _eventBus.Subscribe<EntitiesAddedMessage>(OnEntityAdded);
        _eventBus.Subscribe<EntityMovedMessage>(OnEntityMoved);
        _eventBus.Subscribe<EntityRotatedMessage>(OnEntityRotated);
        _eventBus.Subscribe<EntityFlippedMessage>(OnEntityFlipped);
        _eventBus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved);
        _eventBus.Subscribe<EntityStateChangedMessage>(OnEntityStateChanged);
        _eventBus.Subscribe<EntityDeformedMessage>(OnEntityDeformed);
        _eventBus.Subscribe<ResourceMessage>(OnResourceMessage);
        _eventBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
        _eventBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);

        SetUpdater(_serviceLocator.GetService<IUpdater>());
        _layerName = "GameObject";
    }

    /// <summary>
    /// Drops pending adds and prefab waits only; objects already built stay in the entity map.
    /// </summary>
    private void OnDeInitializeApp(DeInitializeApplicationMessage message)
    {
        _toAdd.Clear();
        _gameObjectsWaitingForPrefab.Clear();
    }

    protected virtual void OnParkSwitched(ParkSwitchedMessage obj)
    {
        // Iterates over a copy of the keys because RemoveGameEntity removes entries from the
        // dictionary, which would break a live enumeration.
        foreach (var entity in _objectsByEntity.Keys.ToArray())
        {
            RemoveGameEntity(entity);
        }

        // Active children are destroyed, while inactive ones are only detached below. Destroy
        // takes effect later in the frame, so DetachChildren is what empties this transform
        // straight away.
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeInHierarchy)
            {
                Destroy(child.gameObject);
            }
        }

        transform.DetachChildren();

        _objectsByEntity.Clear();
        _toAdd.Clear();

        // Entities of the new park are built immediately rather than on the next tick; _toAdd only
        // serves as a scratch list here and is cleared afterwards.
        _toAdd.AddRange(obj.New.EntityManager.GetEntities().Where(each => each.Renderer.Layer == _layerName));

        foreach (var gameEntity in _toAdd)
        {
            AddGameEntity(gameEntity);
        }

        _toAdd.Clear();
    }

    private void OnEntityDeformed(EntityDeformedMessage obj)
    {
        RemoveAndRecreateVisuals(obj.Entity);
    }


    private void OnEntityAdded(EntitiesAddedMessage message)
    {
        // Filtered twice: the message must be for this layer, and each entity's own renderer layer
        // must match as well. Entities are only queued here; TimedUpdate builds them.
        if (!_instanceManager.IsOwn || message.Layer != _layerName)
        {
            return;
        }

        foreach (var entity in message.Entities.Where(each => each.Renderer.Layer == _layerName))
        {
            _toAdd.Add(entity);
        }
    }

    private void OnEntityRotated(EntityRotatedMessage message)
    {
        UpdatePositionOfEntity(message.Entity);
        UpdateFlipStateOfEntity(message.Entity);
    }

    private void OnEntityMoved(EntityMovedMessage message)
    {
        // Position updates are skipped for entities carrying the animal or pet data providers, so
        // their objects keep the transform set when they were added, rotated or changed state.
        if (!_instanceManager.IsOwn ||
            message.Entity.HasModule<GalsaNia.Quatatia.Modules.Animals.Park.AnimalDataProvider>() ||
            message.Entity.HasModule<GalsaNia.Quatatia.Modules.Pets.PetsDataProvider>()) //animals may walk out off fov
        {
            return;
        }

        UpdatePositionOfEntity(message.Entity);
    }

    private void OnEntityFlipped(EntityFlippedMessage message)
    {
        if (!_instanceManager.IsOwn)
        {
            return;
        }

        UpdateFlipStateOfEntity(message.Entity);
    }

    private void OnEntityRemoved(EntitiesRemovedMessage message)
    {
        if (!_instanceManager.IsOwn)
        {
            return;
        }

        foreach (var entity in message.Entities)
        {
            RemoveGameEntity(entity);
        }
    }

    private void OnEntityStateChanged(EntityStateChangedMessage message)
    {
        if (!_instanceManager.IsOwn)
        {
            return;
        }

        UpdateStateOfEntity(message.Entity);
    }

    private void OnResourceMessage(ResourceMessage message)
    {
        if (message.Sender == _prefabRepo)
        {
            UpdatePrefabs(message.SpriteName, message.Entity);
        }
    }

    public void SetUpdater(IUpdater updater)
    {
        updater.AddUpdatable(this);
    }

    /// <summary>
    /// Builds every queued entity in order and then empties the queue; with nothing queued it does
    /// no work.
    /// </summary>
    public virtual bool TimedUpdate(float dtime)
    {
        if (_toAdd.Count > 0)
        {
            foreach (var entity in _toAdd)
            {
                AddGameEntity(entity);
            }

            _toAdd.Clear();
        }

        return true;
    }

    /// <summary>
    /// Removes the entity from the pending queue first, then tears down its visuals before
    /// destroying the object and forgetting the mapping; an entity without an object is only
    /// dequeued.
    /// </summary>
    private void RemoveGameEntity(GameEntity ge)
    {
        _toAdd.Remove(ge);
        var go = GetGameObjectByEntity(ge);
        if (go != null)
        {
            RemoveVisuals(go, ge);
            Destroy(go);
            _objectsByEntity.Remove(ge);
        }
    }

    private void AddGameEntity(GameEntity entity)
    {
        // This guard keeps Dictionary.Add from throwing for an entity that already has an object.
        if (_objectsByEntity.ContainsKey(entity))
        {
            return;
        }

        var go = CreateGOForEntity(entity);
        _objectsByEntity.Add(entity, go);
        // Parenting comes before UpdateTransformOfEntity because the transform is written as local
        // position, rotation and scale relative to this component.
        go.transform.parent = transform;
        UpdateTransformOfEntity(entity, go);
        RecreateVisuals(go, entity);
        AddGameEntityComponents(entity, go);
    }

    protected virtual void AddGameEntityComponents(GameEntity entity, GameObject o)
    {
    }

    /// <summary>
    /// Relies on GameObjectBasePrefab carrying a GameEntityComponent, which UpdatePrefabs later
    /// reads back to find the entity of a waiting object.
    /// </summary>
    private GameObject CreateGOForEntity(GameEntity entity)
    {
        var go = Instantiate(GameObjectBasePrefab);
        go.name = entity.Renderer.SpriteName;
        go.isStatic = true;
        var ka = go.GetComponent<GameEntityComponent>();
        ka.GameEntity = entity;

        // The editor component is added only when running inside the Unity editor.
        if (Application.isEditor)
        {
            var id = go.AddComponent<GameEntityEditorComponent>();
            id.Subject = entity;
        }

        return go;
    }

    /// <summary>
    /// A flip is handled by a full rebuild of the visuals rather than by the spatial-based overload
    /// below.
    /// </summary>
    private void UpdateFlipStateOfEntity(GameEntity gameEntity)
    {
        RemoveAndRecreateVisuals(gameEntity);
    }

    /// <summary>
    /// The employee's Selected flag is read before the visuals are torn down, and when it was set
    /// AgentRenderComponent.OnEmployeeSelected is called for the entity after the rebuild. Entities
    /// without an object are ignored.
    /// </summary>
    private void RemoveAndRecreateVisuals(GameEntity gameEntity)
    {
        var gameObject = GetGameObjectByEntity(gameEntity);
        if (gameObject != null)
        {
            var selected = false;
            var employee = gameEntity.GetModule<EmployeeDataProvider>();
            if (employee != null)
            {
                selected = employee.Selected;
            }

            RemoveVisuals(gameObject, gameEntity);
            RecreateVisuals(gameObject, gameEntity);
            if (selected)
            {
                AgentRenderComponent.OnEmployeeSelected(gameEntity);
            }
        }
    }

    private void UpdateStateOfEntity(GameEntity gameEntity)
    {
        RemoveAndRecreateVisuals(gameEntity);
        UpdatePositionOfEntity(gameEntity);
    }

    /// <summary>
    /// Undoes what ApplyPrefab and CustomizePrefab set up. For the attachment point returned by
    /// DetachLastAttachement, the nearest AssetIdentifier object found on it or its parents is
    /// destroyed, or the root of its hierarchy when there is none.
    /// </summary>
    private void RemoveVisuals(GameObject go, GameEntity gameEntity)
    {
        var rendererModule = gameEntity.Renderer as MeshRenderModule;

        //detach attachments
        var attachmentModule = gameEntity.GetModule<AttachmentModule>();
        if (attachmentModule != null)
        {
            var attachmentPoint = attachmentModule.DetachLastAttachement();
            if (attachmentPoint != null)
            {
                var identifier = attachmentPoint.GetComponentInParent<AssetIdentifier>();
                if (identifier != null)
                {
                    Destroy(identifier.gameObject);
                }
                else
                {
                    Destroy(attachmentPoint.root.gameObject);
                }
            }
        }

        // Non-agent entities hand the children of every VisualElementComponent back to the pool
        // for reuse; agents instead drop the whole pool named after their prefab instance and
        // destroy that instance.
        var isAgent = gameEntity.HasModule<AgentModule>();
        if (!isAgent) //kinda hack; otherwise is shared
        {
            // return instance to the pool
            foreach (var ptg in go.transform.GetComponentsInChildren<VisualElementComponent>())
            {
                foreach (Transform child in ptg.transform)
                {
                    _gameObjectPool.ReturnPrefabInstanceToPool(child.gameObject);
                }
            }
        }
        else if (rendererModule.PrefabInstance != null)
        {
            _gameObjectPool.DestroyPrefabPool(rendererModule.PrefabInstance.name);
            Destroy(rendererModule.PrefabInstance);
        }

        // Cleared in both branches so the renderer module no longer points at a returned or
        // destroyed instance.
        rendererModule.PrefabInstance = null;
    }

    private void UpdatePositionOfEntity(GameEntity gameEntity)
    {
        var go = GetGameObjectByEntity(gameEntity);
        if (go != null)
        {
            UpdateTransformOfEntity(gameEntity, go);
        }
    }

    /// <summary>
    /// Maps the entity's 2D spatial coordinates onto the ground plane: X stays X, Y becomes
    /// negative Z and height is 0. For example X 3, Y 5 gives local position (3, 0, -5). Scale is
    /// uniform and Rotation is applied in degrees about the vertical axis.
    /// </summary>
    protected virtual void UpdateTransformOfEntity(GameEntity entity, GameObject gameObject)
    {
        var y = 0f;
        var x = entity.Spatial.X;
        var z = -entity.Spatial.Y;
        var newPosition = new Vector3(x, y, z);
        if (newPosition != gameObject.transform.localPosition)
            //only set the position if it's actually changed to gain performance
        {
            gameObject.transform.localPosition = newPosition;
        }

        gameObject.transform.localScale = new Vector3(entity.Spatial.Scale, entity.Spatial.Scale, entity.Spatial.Scale);
        gameObject.transform.localRotation = Quaternion.Euler(0, entity.Spatial.Rotation, 0);
    }

    /// <summary>
    /// Unlike the GameEntity overload, this keeps the existing visuals and only pushes the spatial
    /// Flipped flag into each VisualElementComponent under the object, refreshing each one.
    /// </summary>
    protected void UpdateFlipStateOfEntity(ISpatialModule spatial, GameObject gameObject)
    {
        var visualElements = gameObject.GetComponentsInChildren<VisualElementComponent>();
        foreach (var visualElement in visualElements)
        {
            visualElement.Flipped = spatial.Flipped;
            visualElement.Refresh();
        }
    }

    /// <summary>
    /// Returns null for entities that are only queued or were never built on this layer.
    /// </summary>
    public GameObject GetGameObjectByEntity(GameEntity gameEntity)
    {
        GameObject go;
        return _objectsByEntity.TryGetValue(gameEntity, out go) ? go : null;
    }

    protected virtual void RecreateVisuals(GameObject gameObject, GameEntity entity)
    {
    }

    /// <summary>
    /// With a null resource pack nothing is queued or loaded, so the object stays without a prefab.
    /// Every call asks the resource manager to load the pack, even when other objects already wait
    /// on the same name.
    /// </summary>
    protected void QueryResourcePackForPrefab(GameObject gameObject, string resourceName, string resourcePack)
    {
        if (resourcePack == null)
        {
            return;
        }

        // add to list
        if (!_gameObjectsWaitingForPrefab.ContainsKey(resourceName))
        {
            _gameObjectsWaitingForPrefab[resourceName] = new List<GameObject>();
        }

        _gameObjectsWaitingForPrefab[resourceName].Add(gameObject);

        // load prefab
        _resourceManager.LoadResource(resourcePack);
    }

    /// <summary>
    /// Called for repository resource messages. Objects destroyed while waiting compare equal to
    /// null in Unity and are skipped; the entity for each remaining object comes from the
    /// GameEntityComponent on it or its parents. The name is removed afterwards, so a later request
    /// starts a new wait.
    /// </summary>
    private void UpdatePrefabs(string resourceName, GameEntity entity)
    {
        if (_gameObjectsWaitingForPrefab.ContainsKey(resourceName))
        {
            var prefab = _prefabRepo.GetEntry(resourceName);
            foreach (var go in _gameObjectsWaitingForPrefab[resourceName])
            {
                if (go == null)
                {
                    continue;
                }

                ApplyPrefab(go, prefab, go.GetComponentInParent<GameEntityComponent>().GameEntity);
            }

            _gameObjectsWaitingForPrefab.Remove(resourceName);
        }
    }

    /// <summary>
    /// Applies the prefab at once when the repository already holds the name; otherwise the object
    /// waits until the repository reports the resource.
    /// </summary>
    protected void TryToApplyPrefab(GameObject gameObject, string resourceName, string resourcePack, GameEntity entity)
    {
        if (_prefabRepo.Contains(resourceName))
        {
            ApplyPrefab(gameObject, _prefabRepo.GetEntry(resourceName), entity);
        }
        else
        {
            QueryResourcePackForPrefab(gameObject, resourceName, resourcePack);
        }
    }


    protected void ApplyPrefab(GameObject gameObject, GameObject prefab, GameEntity entity)
    {
        // The instance comes from the pool and may have been used before; it is named after the
        // prefab because RemoveVisuals destroys agent pools by that name.
        var instance = _gameObjectPool.GetPrefabInstance(prefab);
        instance.name = prefab.name;

        // Customisation runs before parenting, so handlers see the instance before it is placed
        // under the entity object.
        CustomizePrefab(instance, entity);
        instance.transform.parent = gameObject.transform;

        // Reset to the identity so the instance sits exactly at the entity object's origin,
        // whatever transform it had in the pool.
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;
        ((MeshRenderModule) entity.Renderer).PrefabInstance = instance;

        // ClearEntity runs before the new entity is assigned, so a binding on a reused instance
        // drops the entity it held before.
        var binding = instance.GetComponent<VisualGameEntityBinding>();
        if (binding != null)
        {
            binding.ClearEntity();
            binding.Entity = entity;
        }
    }

    /// <summary>
    /// Connects the instance to the entity's modules: the first AnimationEventHandler found gets
    /// the entity, attachment controllers go to the AttachmentModule, and animation spots go to the
    /// working-place and gathering-place modules when present. An entity with both place modules
    /// passes the same spots to each.
    /// </summary>
    protected virtual void CustomizePrefab(GameObject instance, GameEntity entity)
    {
        var animationEvent = instance.GetComponentInChildren<AnimationEventHandler>();
        if (animationEvent != null)
        {
            animationEvent.Entity = entity;
        }

        if (entity.HasModule<AttachmentModule>())
        {
            entity.GetModule<AttachmentModule>().InitAttachmentContollers(instance.GetComponentsInChildren<AttachmentController>());
        }

        if (entity.HasModule<WorkingPlacePathModule>())
        {
            var animationSpots = instance.GetComponentsInChildren<AnimationSpotComponent>();
            entity.GetModule<WorkingPlacePathModule>().AddAnimationSpots(animationSpots);
        }

        if (entity.HasModule<GatheringPlaceModule>())
        {
            var animationSpots = instance.GetComponentsInChildren<AnimationSpotComponent>();
            entity.GetModule<GatheringPlaceModule>().AddAnimationSpots(animationSpots);
        }
    }
}
