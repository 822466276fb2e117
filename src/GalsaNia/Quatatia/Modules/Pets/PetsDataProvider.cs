/*
 * Drives a pet entity in the park: on each simulation update it sets the pet's animation to the
 * default activity and, once the data's next charge time has run out, attaches and plays a sparkle
 * particle effect under the rendered prefab. A click in one's own park publishes an info message
 * while the pet is not collectable, and otherwise sends a collect command and hides the sparkle.
 * The sparkle is created lazily in CheckCollectEffect, so Collect acts only after an update has
 * run. A static counter tracks live instances.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pets.commands;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Core.Utils;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;

namespace GalsaNia.Quatatia.Modules.Pets
{
    public class PetsDataProvider : ParkObjectDataProvider<VOPetsTemplate, VOPets>, ISimulationListener, IEntityClickedModule, IDisposable
    {
        private GameObject _gameObject;
        private ParticleSystem _sparkleEffect;
        private IMessageBus _messageBus;

        /// <summary>
        /// Guards Dispose so a second call neither decrements InstanceCount again nor touches the
        /// destroyed effect.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Incremented per construction and decremented once per instance, by Dispose or, if
        /// Dispose never ran, by the finalizer.
        /// </summary>
        public static int InstanceCount = 0;

        public PetsDataProvider(GameEntity owner, VOPetsTemplate template, VOPets movingDeco, IMessageBus messageBus)
            : base (owner, template, movingDeco, GameEntityTypeStone.Pets)
        {
            _messageBus = messageBus;
            InstanceCount++;
        }

        ~PetsDataProvider()
        {
            InstanceCount--;
        }

        public void Dispose()
        {
            Dispose(true);
            // Without this the finalizer would decrement InstanceCount a second time after Dispose
            // already did.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
            {
                return;
            }

            InstanceCount--;

            if(_sparkleEffect != null)
            {
                // The effect was parented under the pet's prefab, so its whole game object is
                // destroyed, not just the particle component.
                UnityEngine.Object.Destroy(_sparkleEffect.gameObject);
                _sparkleEffect = null;
            }

            _disposed = true;
        }

        /// <summary>
        /// Determines if the pet's reward can be collected, i.e. the
        /// charge time has run out.
        /// </summary>
        public bool Collectable
        {
            // Null data or a null next_charge_time yields false; a remaining time of 0 or below,
            // e.g. -5 seconds, counts as collectable.
            get { return data != null && data.next_charge_time != null && data.next_charge_time.GetRemainingSeconds() <= 0; }
        }

        /// <summary>
        /// Returns the MovementGroups that entites using this module are allowed to enter.
        /// </summary>
        public PathNetwork.PathGroups UsablePathGroups
        {
            get { return PathNetwork.PathGroups.UnassignedDudes; }
        }

        private void Collect()
        {
            // Needing _sparkleEffect means collecting works only after an UpdateSimulation call
            // has seen the pet collectable and created the effect.
            if (Collectable && _sparkleEffect != null)
            {
                // send request to server
                CollectPetsRewardCommand collectDailyRewardCommand = new CollectPetsRewardCommand(this);
                collectDailyRewardCommand.Execute();

                // While Collectable stays true, the next CheckCollectEffect reactivates and
                // replays the effect.
                _sparkleEffect.gameObject.SetActive(false);
            }
        }

        private void SetActivity(string activity)
        {
            // The render state is cleared before switching the animation; SetRenderState assigns
            // only when the state differs.
            SetRenderState(null);
            if (Owner.HasModule<AnimationModule>())
            {
                Owner.GetModule<AnimationModule>().SetActivity(activity, null);
            }
            else
            {
                GalsaNia.Core.Utils.Logger.Log("AnimationModule missing for pet with id: " + this.template.id.Value, LogLevel.Error);
            }
        }

        private void SetRenderState(string state)
        {
            if (Owner.Renderer == null)
                throw new Exception("RendererModule missing!!!");

            if (state != Owner.Renderer.State)
                Owner.Renderer.State = state;
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        /// <summary>
        /// Called at the end of the simulation. Tasks:
        /// - Set the default activity
        /// - Toggle the visual effect for collecting
        /// </summary>
        public void UpdateSimulation()
        {
            if(_gameObject == null)
            {
                // The prefab instance is cached on first use and looked up again on each update
                // while it is still null.
                _gameObject = (Owner.Renderer as MeshRenderModule).PrefabInstance;
            }

            SetActivity("default");

            CheckCollectEffect();
        }

        private void CheckCollectEffect()
        {
            if (Collectable && (_gameObject != null))
            {
                if (_sparkleEffect == null)
                {
                    // The prefab is loaded and instantiated once; later updates reuse the same
                    // instance.
                    _sparkleEffect = UnityEngine.Object.Instantiate(Resources.Load<ParticleSystem>("Prefabs/Effects/SparkleEffect"));
                    _sparkleEffect.transform.parent = _gameObject.transform;
                    // Local z is minus half the occupied bounds height, e.g. a height of 4 places
                    // the effect at z = -2.
                    _sparkleEffect.transform.localPosition = new Vector3(0, 0, -Owner.Spatial.OccupiedCells.Bounds.Height / 2);
                }

                _sparkleEffect.gameObject.SetActive(true);
                _sparkleEffect.Play();
            }
        }

        /// <summary>
        /// Command to create the pets "entity".
        /// </summary>
        public override CreateEntityCommand CreateEntityCommand() { return new CreatePetsCommand("createPets", this); }

        /// <summary>
        /// Called when a Pets gets clicked
        /// Collect it!
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            // Any click in one's own park counts as handled; clicks elsewhere return false.
            if (ownPark)
            {
                if (!Collectable)
                {
                    // Show information about the pet
                    _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(PetsIngameInfo), Owner));
                }
                // When the info message was just shown, Collect does nothing because Collectable
                // is false.
                Collect();
                return true;
            }

            return false;
        }

        public bool AvoidContextMenuWhenHandled { get { return true; } }
        public Type ContextMenu { get { return null; } }
    }
}
