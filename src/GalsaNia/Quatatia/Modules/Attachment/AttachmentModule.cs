/*
 * Attaches pooled prefab instances to an entity through attachment controllers keyed by their
 * AttachmentId, and detaches them later. InitAttachmentContollers must run before any attach or
 * detach, because the controller dictionary is created there. Attach takes an instance from the
 * pool, resolves the target from the prefab's AttachmentTarget, and links a slave animation
 * controller on the prefab to the entity's master controller so the attachment animates with it.
 * Detach returns instances to the pool. The last successfully attached asset id is remembered so
 * DetachLastAttachement can undo it.
 */
using AnimationsSystem;
using GalsaNia.Animations;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Resource;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment
{
    public class AttachmentModule : IGameEntityModule
    {
        private IGameObjectPool _gameObjectPool;
        private AnimationRepository _animationRepository;

        /// <summary>
        /// Filled by InitAttachmentContollers; a duplicate AttachmentId there makes Dictionary.Add
        /// throw.
        /// </summary>
        private Dictionary<string, AttachmentController> _attachmentControllers;
        /// <summary>
        /// Set only when Attach actually hands the instance to a controller, and cleared when that
        /// asset is detached.
        /// </summary>
        private string _lastAttachAssetId;

        public AttachmentModule(IGameObjectPool gameObjectPool)
        {
            _gameObjectPool = gameObjectPool;
        }

        public GameEntity Owner { get; set; }

        public GameObject Attachment { get; protected set; }

        /// <summary>
        /// Must be set before attaching an asset that has a slave animation controller, since
        /// Attach asks this repository for the asset's animation resources.
        /// </summary>
        public void SetAnimationRepository(AnimationRepository animationRepository)
        {
            _animationRepository = animationRepository;
        }

        public void InitAttachmentContollers(IEnumerable<AttachmentController> controllers)
        {
            _attachmentControllers = new Dictionary<string, AttachmentController>();
            foreach (var each in controllers)
            {
                _attachmentControllers.Add(each.AttachmentId, each);
            }
        }

        public Transform DetachLastAttachement()
        {
            if (_lastAttachAssetId != null)
            {
                return Detach(_lastAttachAssetId);
            }

            return null;
        }

        /// <summary>
        /// Returns null when the target is unknown or does not hold the asset. With disable set,
        /// the whole root GameObject goes back to the pool, yet its transform is still returned to
        /// the caller.
        /// </summary>
        public Transform Detach(string assetId, string targetId, bool disable = true)
        {
            if (_attachmentControllers.ContainsKey(targetId))
            {
                var controller = _attachmentControllers[targetId];
                if (controller.IsGameObjectAttached(assetId))
                {
                    Transform cachedTransform = controller.Detach(assetId);
                    if (assetId == _lastAttachAssetId)
                    {
                        _lastAttachAssetId = null;
                    }
                    if (cachedTransform != null && disable)
                    {
                        _gameObjectPool.ReturnPrefabInstanceToPool(cachedTransform.root.gameObject);
                    }

                    // Attachment is cleared whichever asset is detached, even if a different asset
                    // was attached last.
                    Attachment = null;
                    return cachedTransform;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches the controllers for the first one holding the asset and detaches it from there.
        /// </summary>
        public Transform Detach(string assetId, bool disable = true)
        {
            foreach (var each in _attachmentControllers.Values)
            {
                if (each.IsGameObjectAttached(assetId))
                {
                    Attachment = null;
                    return Detach(assetId, each.AttachmentId, disable);
                }
            }
            return null;
        }

        public void Attach(string assetId, string targetId = null)
        {
            // load by asset id and attach to defined object
            var gameObject = _gameObjectPool.GetPrefabInstance(assetId);
            // Attachment is set to the pooled instance, or to null, before it is known whether a
            // controller accepts it.
            Attachment = gameObject;
            if (gameObject != null)
            {
                Transform transform = gameObject.transform;

                // Without an AttachmentTarget in the prefab's children nothing is attached and
                // _lastAttachAssetId stays unchanged.
                var attachmentTarget = gameObject.GetComponentInChildren<AttachmentTarget>();
                if (attachmentTarget != null)
                {
                    // An empty or null targetId falls back to the prefab's own TargetId. The
                    // attached transform is the AttachmentTarget's, not the prefab root's.
                    if (string.IsNullOrEmpty(targetId))
                    {
                        targetId = attachmentTarget.TargetId;
                    }

                    transform = attachmentTarget.transform;

                    if (targetId != null && _attachmentControllers.ContainsKey(targetId))
                    {
                        var controller = _attachmentControllers[targetId];
                        var slaveAac = gameObject.GetComponent<SlaveAutoAnimationController>();
                        var masterAac = controller.GetComponentInParent<AutoAnimationController>();

                        // The slave is initialized and bound only if the prefab root has a
                        // SlaveAutoAnimationController and the target controller has an
                        // AutoAnimationController in its parents. Syncing to the master's current
                        // playback item makes the attachment join a running animation instead of
                        // starting idle.
                        if (slaveAac != null && masterAac != null)
                        {
                            slaveAac.Initialize(gameObject.GetComponent<SimpleMecanimAnimationPlayer>(), _animationRepository.GetAnimationResourceProvider(assetId), new SimpleAutoAnimationFilter());
                            slaveAac.SetMasterController(masterAac);
                            if (masterAac.CurrentPlaybackItem != null)
                            {
                                slaveAac.Sync(masterAac.CurrentPlaybackItem);
                            }
                        }

                        controller.Attach(assetId, transform);
                        _lastAttachAssetId = assetId;
                    }
                }
            }
        }

        /// <summary>
        /// The asset comes from the owner's EmployeeInventoryModule for the given equipment type;
        /// entities without that module are skipped.
        /// </summary>
        public void AttachEquipmentByType(string type, string target)
        {
            var employeeInventoryModule = Owner.GetModule<EmployeeInventoryModule>();
            if (employeeInventoryModule != null)
            {
                Attach(employeeInventoryModule.GetAssetForEquipmentType(type), target);
            }
        }

        public void DetachEquipmentByType(string type, string target)
        {
            var employeeInventoryModule = Owner.GetModule<EmployeeInventoryModule>();
            if (employeeInventoryModule != null)
            {
                Detach(employeeInventoryModule.GetAssetForEquipmentType(type), target);
            }
        }
    }
}
