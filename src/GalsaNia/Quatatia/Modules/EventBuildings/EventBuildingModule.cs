/*
 * Adds time-challenge event behaviour to a park building and tracks whether the building's reward
 * is ready to collect. The constructor finds the event template and challenge for the building's
 * event slot. Each simulation update resolves the building's prefab instance and shows a sparkle
 * effect while the reward is collectable. A click in the player's own park may open an info panel
 * and then tries to collect, which runs a reward command only if the sparkle exists and the
 * warehouse has room. The running-event flag is shared state: the constructor and IsEventRunning
 * recompute it, while Collectable reads the cached value.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.EventBuildings.commands;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;
using Alvario.Stonies.Modules.TimeChallenge;


namespace GalsaNia.Quatatia.Modules.EventBuildings
{
    public class EventBuildingModule : IGameEntityModule, IEntityClickedModule, ISimulationListener, IDisposable
    {
        public static int InstanceCount;

        private IMessageBus _messageBus;
        private BuildingDataProvider _buildingData;

        private GameObject          _gameObject;
        private ParticleSystem      _sparkleEffect;


        private VOTimeChallengeTemplate _eventTemplate;
        private UpgradeBuildingChallenge _challenge;

        /// <summary>
        /// Collectable reads _isEventRunning without recomputing it, so the value is only as fresh
        /// as the last constructor run or IsEventRunning read.
        /// </summary>
        private bool _hasEvent = false, _isEventRunning = false, _disposed;

        
        public EventBuildingModule(IMessageBus messageBus, GameEntity entity)
        {
            _messageBus = messageBus;
            _buildingData = entity.GetModule<BuildingDataProvider>();
            
            // Lookups happen only when the slot carries a non-empty event id, and they use the
            // template's EventId. A missing template throws. A missing challenge, or one that is
            // not an UpgradeBuildingChallenge, leaves _challenge null but still sets _hasEvent.
            if (!string.IsNullOrEmpty(_buildingData.Data.EventBuildingSlot.event_id))
            {
                _eventTemplate = ServiceLocator.Instance.GetService<ITimeChallengeManager>().GetTemplate(_buildingData.Template.EventId);
                if (_eventTemplate != null)
                {
                    _challenge = ServiceLocator.Instance.GetService<ITimeChallengeManager>().GetChallenge(_buildingData.Template.EventId) as UpgradeBuildingChallenge;
                    if (_challenge != null)
                    {
                        // The event runs while stored remaining time exceeds real time elapsed
                        // since creation; e.g. RemainingTime 600, TimeOfCreation 100, now 400
                        // gives 600 - 300 = 300 > 0, so running.
                        _isEventRunning = _challenge.Data.RemainingTime - (Time.realtimeSinceStartup - _challenge.Data.TimeOfCreation) > 0;
                    }
                    _hasEvent = true;
                }
                else
                {
                    throw new KeyNotFoundException("No template found for eventId " +_buildingData.Template.EventId);
                }
            }

        }

        public GameEntity Owner { get; set; }

        ~EventBuildingModule()
        {
            InstanceCount--;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed guard makes repeated calls do nothing, so the counter drops once;
        /// SuppressFinalize in Dispose keeps the finalizer from decrementing it again.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed) return;

            InstanceCount--;

            if (_sparkleEffect != null)
            {
                UnityEngine.Object.Destroy(_sparkleEffect.gameObject);
                _sparkleEffect = null;
            }

            _disposed = true;
        }

        public bool AvoidContextMenuWhenHandled { get { return true;} }

        public Type ContextMenu { get { return null; } }

        public bool IsEventRunning
        {
            get
            {
                if (_eventTemplate == null) return false;

                if (_challenge == null) return false;

                // Reading this property also refreshes the cached flag that Collectable depends
                // on.
                _isEventRunning = _challenge.Data.RemainingTime - (Time.realtimeSinceStartup - _challenge.Data.TimeOfCreation) > 0;

                return _isEventRunning;
            }
        }

        public bool EntityClicked(bool ownPark)
        {
            if (ownPark)
            {
		        // The info panel opens only when there is nothing to collect and no upgrade is in
		        // progress. Collect is still called and does nothing unless the reward is
		        // collectable.
		        if (!Collectable && Owner.GetModule<UpgradeModule>().GetCurrentUpgrade() == null)
		        {
                    _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(EventBuildingIngameInfo), Owner, true));
		        }

                Collect();
				
                return true;
            }

            return false;
        }
        
        public void Collect()
        {
            // Collection also needs the sparkle to exist, which CheckSparkle creates once the
            // building becomes collectable.
            if (Collectable && _sparkleEffect != null)
            {
                if(hasEnoughWarehouseSpaceForRewards()){

                    CollectEventBuildingRewardCommand cmd = new CollectEventBuildingRewardCommand(_buildingData);
				    cmd.Execute();
				    // Only the effect is hidden here; CheckSparkle reactivates it on later updates
				    // while Collectable stays true.
				    _sparkleEffect.gameObject.SetActive(false);

                }else{
                    // When space is short nothing is collected and the sparkle stays visible.
                    ServiceLocator.Instance.GetService<IProductManager> ().ShowNoSpaceLeftMessage ();
                }
            }
        }

        private bool hasEnoughWarehouseSpaceForRewards(){

            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();

            List<ProductCount> rewardList = new List<ProductCount> ();

            // Only product rewards count toward warehouse space; other reward types are ignored.
            // int.Parse throws if "amount" is not an integer.
            foreach (VOReward reward in _buildingData.Data.EventBuildingSlot.next_rewards) {
                if(reward.Type == RewardType.Product){
                    rewardList.Add( new ProductCount{
                        Product = productManager.GetTemplate(reward.Params["product_id"]),
                        Count = int.Parse(reward.Params["amount"])
                    });
                }
            }

            return productManager.HasWarehouseSpace(rewardList);
        }
        
        public bool Collectable
        {
            get
            {
                // Collectable needs the event to be stopped and the slot's charge time to have
                // passed; a null slot or null charge time means nothing can be collected.
                return !_isEventRunning 
                    && _buildingData.Data.EventBuildingSlot != null 
                    && _buildingData.Data.EventBuildingSlot.next_charge_time != null 
                    && _buildingData.Data.EventBuildingSlot.next_charge_time.GetRemainingSeconds() <= 0;
            }
        }
        
        public void AdvanceSimulation(ParkState state)
        {
            // Nothing
        }

        public void UpdateSimulation()
        {
            // The prefab instance is cached once found and is looked up again on each update while
            // still null.
            if (_gameObject == null)
            {
                _gameObject = (Owner.Renderer as MeshRenderModule).PrefabInstance;
            }
            CheckSparkle();
        }

        public void CheckSparkle(){

            if (Collectable && _gameObject != null)
            {
                // The effect is created only once per module. It is parented to a
                // SparkleSpotComponent child if one exists, otherwise to the prefab root, and its
                // local position is zeroed.
                if (_sparkleEffect == null)
                {
                    //find Sparkle-Spot to place effects
                    SparkleSpotComponent sparkleSpot =
                        _gameObject.transform.GetComponentInChildren<SparkleSpotComponent>();
                 

                    _sparkleEffect = UnityEngine.Object.Instantiate(Resources.Load<ParticleSystem>("Prefabs/Effects/SparkleEffect"));

                    if (sparkleSpot != null)
                    {
                        _sparkleEffect.transform.parent = sparkleSpot.transform;
                    }
                    else
                    {
                        _sparkleEffect.transform.parent = _gameObject.transform;

                    }
                    _sparkleEffect.transform.localPosition = new Vector3(0f,0f,0f);
                }


                // The effect is reactivated and replayed on every update while the building stays
                // collectable.
                _sparkleEffect.gameObject.SetActive(true);
                _sparkleEffect.Play();
            }
            
        }
    }
}
