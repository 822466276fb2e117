/*
 * Links a building entity to one park extension and drives it through the energy and click flows.
 * The constructor resolves the extension by id, keeps the injected instance manager and subscribes
 * to the park-completed message. That handler and every energy and click member read Owner, which
 * the constructor never sets, so Owner must be assigned first. Energy use is gated by the player's
 * evo level and the owner's charged flag; spending energy charges the building through a command.
 * Dispose ends the subscription and lowers the shared instance count.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Extension.Commands;
using GalsaNia.Quatatia.Modules.Extensions.Messages;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Extension {
    public class ExtensionBuildingDataProvider : IGameEntityModule, IEnergyUser, IEntityClickedModule {

        /// <summary>
        /// Live-instance counter shared by all providers: raised once per constructor call and
        /// lowered at most once per instance, because Dispose guards itself with _disposed.
        /// </summary>
        public static int InstanceCount;
        private IExtensionManager _extensionManager;
        private IParkExtension _extension;
        private GameEntity _owner;
        private IMessageBus _messageBus;
        private IInstanceManager _instanceManager;
        private IEvoLevelProvider _evoLevel;
        private VOBuilding _data;


        /// <summary>
        /// The building argument is stored in _data and read only by OnParkInitialized; the energy
        /// members read the owner's BuildingDataProvider data instead.
        /// </summary>
        public ExtensionBuildingDataProvider(GameEntity owner, MongoId extensionId, VOBuilding building, IBatchManager executionBatchManager, IInstanceManager instanceManager) {
            _extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            _evoLevel = ServiceLocator.Instance.GetService<IEvoLevelProvider>();
            _instanceManager = instanceManager;

            _data = building;

            _extension = _extensionManager.GetExtension(extensionId);
            
            // The token is kept so Dispose can end this subscription.
            _token = _messageBus.Subscribe<CompleteParkHandledMessage>(OnParkInitialized);
            
            InstanceCount++;
        }

        public IParkExtension Extension { get { return _extension; } set { _extension = value; } }

        /// <summary>
        /// Acts only in the player's own park: an extension the user already has shows its "free"
        /// state and particle effect, while a charged one the user lacks reopens the ingame info;
        /// otherwise nothing happens.
        /// </summary>
        private void OnParkInitialized(CompleteParkHandledMessage msg)
        {
            if(_instanceManager.Current.IsOwn)
            {
                if(_extensionManager.HasUserExtension(_extension.id))
                {
                    if (Owner.HasModule<AnimationModule>())
                    {
                        Owner.GetModule<AnimationModule>().SetVisualState("free");
                        SetBuildingEffectState(true);
                    }
                    else
                    {
                        // Reached when the owner has no AnimationModule; the effect state is then
                        // left as it was.
                        Debug.LogWarning("WHY");
                    }

                }
                else if (_data.charged)
                {
                    _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(Scripts.ExtensionIngameInfo), Owner));
                }
            }

        }


        public GalsaNia.Core.Game.Entities.GameEntity Owner { get { return _owner; } set { _owner = value; } }


        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeat calls return early, so the counter drops once per instance; explicitCall is not
        /// read, so both paths run the same steps.
        /// </summary>
        protected virtual void Dispose(bool explicitCall) {
            if (_disposed)
                return;

            InstanceCount--;

            if (_token != null)
            {
                _token.Dispose();
                _token = null;
            }

            _disposed = true;
        }

        [NonSerialized]
        private bool _disposed;

        private MessageSubscriptionToken _token;

        /// <summary>
        /// The evo check comes first, so with player level 3 and extension level 5 the result is
        /// HigherEvoRequired even for an uncharged building; at level 5 an uncharged building gives
        /// Allowed and a charged one DefaultNotAllowed.
        /// </summary>
        public UseEnergyAllowance MayUseEnergy {
            get {
                if (_evoLevel.EvoLevel.Level < Extension.EvoLevel)
                {
                    return UseEnergyAllowance.HigherEvoRequired;
                }
                if (Owner.GetModule<BuildingDataProvider>().Data.charged == false)
                {
                    return UseEnergyAllowance.Allowed;
                }
                return UseEnergyAllowance.DefaultNotAllowed;
            }
        }
        public float EnergyNeeded {
            get { return _extension.EnergyCost; }
        }
        public int RequiredEvoLevel {
            get { return _extension.EvoLevel; }
        }
        /// <summary>
        /// Neither parameter is read; charging happens only when the owner's data is uncharged, but
        /// the info panel is published in both cases.
        /// </summary>
        public void EnergyUsed(float energyBefore, float energyNeeded)
        {
            //Prüfen ob das Gebäude geladen ist, falls nicht, wird es geladen
            if (Owner.GetModule<BuildingDataProvider>().Data.charged == false)
            {
                var chargeBuildingWithEnergyCommand = new ChargeBuildingWithEnergyCommand(this);
                chargeBuildingWithEnergyCommand.Execute();

                Owner.Renderer.State = "charged";

                var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
                messageBus.Publish(new BuildingChargedMessage(this));
            }

            _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(Scripts.ExtensionIngameInfo), Owner, true));
        }

        /// <summary>
        /// Hides the ingame info before switching to the "free" visual state, then turns the
        /// particle effect on.
        /// </summary>
        public void PlayExtensionAnimation() {
            _messageBus.Publish(new HideIngameInfoMessage(this, typeof(Scripts.ExtensionIngameInfo), Owner, true));
            Owner.GetModule<AnimationModule>().SetVisualState("free", null, true);
            SetBuildingEffectState(true);
        }
        public void SetBuildingEffectState(bool effectState)
        {
            // Requires the owner's renderer to be a MeshRenderModule with a prefab instance.
            GameObject prefabRoot = (Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject;
            GameObject extensionEffect = prefabRoot.transform.parent.gameObject;

            // Passing true includes inactive children, so an effect switched off earlier can be
            // found again; only the first ParticleSystem found is toggled.
            ParticleSystem particleBuilding = prefabRoot.GetComponentsInChildren<ParticleSystem>(true).FirstOrDefault();

            if (particleBuilding != null) { particleBuilding.gameObject.SetActive(effectState); }
        }

        public void PlaySoundEffect()
        {
        }

        public GalsaNia.Quatatia.Modules.Energy.EnergyEffects UsageEffect {
            get { return EnergyEffects.Hammer; }
        }

        public void OnEnergyClick()
        {

        }

        /// <summary>
        /// Returns true only in the first branch, the charged building the user lacks, where info
        /// is shown. With player level 2 and extension level 4 an error popup appears instead, and
        /// an uncharged one at sufficient level gets a scrolling hint plus an invalid-target
        /// message. Outside the own park nothing is published.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if (ownPark && Owner.GetModule<BuildingDataProvider>().Data.charged && !_extensionManager.HasUserExtension(_extension.id))
            {
                _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(Scripts.ExtensionIngameInfo), Owner, true));
                return true;
            }
            else if (ownPark && _evoLevel.EvoLevel.Level < Extension.EvoLevel)
            {
                _messageBus.Publish(new ShowTextMessage(this, Loca.Get("popup_higher_evo_level_required_content", "level", Extension.EvoLevel.ToString()), Loca.Get("popup_higher_evo_level_required_title"), "error"));
            }
            else if (ownPark && _evoLevel.EvoLevel.Level >= Extension.EvoLevel && !_extensionManager.HasUserExtension(_extension.id))
            {
                Debug.Log("Aktive den Göttlichen Blitz um dein Gebiet zu erweitern");
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("extension_use_mana_scrolling_message"), Color.red, Owner.Spatial.CenterCell, new Vector2(0, 0), null));
                _messageBus.Publish(new EnergyModeInvalidTargetMessage(this, Owner));
            }
            return false;
        }

        /// <summary>
        /// Together with ContextMenu returning null, a handled click opens no context menu.
        /// </summary>
        public bool AvoidContextMenuWhenHandled { get { return true; } }

        public Type ContextMenu
        {
            get { return null; }
        }
    }
}
