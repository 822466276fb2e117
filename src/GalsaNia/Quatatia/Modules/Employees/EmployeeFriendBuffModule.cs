/*
 * Shows and applies a friend speed buff on an employee entity. The active flag is set either by a
 * FriendBuffChangedMessage or by the click task from GetPotentialFriendJobs, and both raise a
 * pending-change flag. UpdateSimulation then applies the change to the particle effect, the trail
 * emission and a movement-speed effect. The pending flag is cleared only once the prefab instance
 * exists, so a change made before that is applied on a later tick.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.Game;
    using Core.Game.Entities;
    using Core.Messages;
    using FriendBuffChangedMessage = Modules.Friends.Messages.FriendBuffChangedMessage;
    using Core;
    using PigeonCoopToolkit.Effects.Trails;
    using Modules.Employees.Effects;
    using Modules.Friends.Visit;
    using UnityEngine;
    using Park;
    using Park.EntityModules;
    using Park.Simulation;

    public class EmployeeFriendBuffModule : IGameEntityModule, IDisposable, ISimulationListener, IFriendJobProvider
    {
        public GameEntity Owner { get; set; }

        private bool _friendBuffChanged;
        private bool _friendBuffActive;
        private MessageSubscriptionToken _token;
        [NonSerialized]
        private bool _disposed;

        private IMessageBus _messageBus;
        private IEmployeeEffect _buff;

        /// <summary>
        /// The speed value defaults to 0.2 and is replaced by the friend_helped_speed_factor
        /// constant when it exists. The single _buff instance is passed to both ActivateEffect and
        /// DeactivateEffect.
        /// </summary>
        public EmployeeFriendBuffModule(IMessageBus bus)
        {
            _messageBus = bus;
            _token = bus.Subscribe<FriendBuffChangedMessage>(OnFriendBuffChanged);
            float value = 0.2f;
            if (Services.Const.Has("friend_helped_speed_factor"))
            {
                value = Services.Const.Get("friend_helped_speed_factor");
            }
            _buff = new VOEmployeEffect() { Type = EmployeeEffectType.MovementSpeed, Value = value };
        }

        ~EmployeeFriendBuffModule()
        {
            Dispose(false);
        }

        /// <summary>Disposes of the object.</summary> 
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The subscription token is disposed only on an explicit Dispose call. A finalizer run
        /// leaves it alone.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
            {
                return;
            }

            if (explicitCall)
            {
                if (_token != null)
                {
                    _token.Dispose();
                    _token = null;
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Only records the state; the visuals change on the next UpdateSimulation.
        /// </summary>
        private void OnFriendBuffChanged(FriendBuffChangedMessage message)
        {
            this._friendBuffActive = message.Active;
            this._friendBuffChanged = true;
        }

        public void AdvanceSimulation(ParkState state)
        { }

        public void UpdateSimulation()
        {
            if (_friendBuffChanged)
            {
                UpdateParticles();
            }
        }

        /// <summary>
        /// Needs a child ParticleSystem named friendBuffEffect, since First throws when none
        /// matches. The employee effect is toggled only if the entity has an EmployeeEffectModule.
        /// </summary>
        private void UpdateParticles()
        {
            MeshRenderModule renderModule = Owner.Renderer as MeshRenderModule;
            if (renderModule.PrefabInstance != null)
            {
                ParticleSystem ps = renderModule.PrefabInstance.GetComponentsInChildren<ParticleSystem>(true)
                                                .First(e => e.gameObject.name == "friendBuffEffect");

                ps.gameObject.SetActive(_friendBuffActive);
                _friendBuffChanged = false;
                renderModule.PrefabInstance.GetComponentInChildren<SmoothTrail>().Emit = _friendBuffActive;
                if (Owner.HasModule<EmployeeEffectModule>())
                {
                    var effects = Owner.GetModule<EmployeeEffectModule>();
                    if (_friendBuffActive)
                    {
                        effects.ActivateEffect(_buff);
                    }
                    else
                    {
                        effects.DeactivateEffect(_buff);
                    }
                }
            }
        }

        /// <summary>
        /// Offers one click task whose callback is OnBuffApplied.
        /// </summary>
        public IEnumerable<IFriendTask> GetPotentialFriendJobs()
        {
            return new List<IFriendTask>
            {
                new ClickFriendTask(_messageBus, Owner, OnBuffApplied)
            };
        }

        /// <summary>
        /// Returns at once while the buff is active. Otherwise it plays the happy animation,
        /// destroys the friend highlight object if there is one, and applies the visuals
        /// immediately.
        /// </summary>
        private void OnBuffApplied()
        {
            if (_friendBuffActive)
            {
                return;
            }
            _friendBuffActive = true;
            _friendBuffChanged = true;
            Owner.GetModule<Agents.AgentModule>().InterruptedCurrentJob(new Agents.Jobs.SpecialAnimationJob("happy", false, Camera.main));
            if (Owner.GetModule<Agents.AgentModule>().FriendHighlighting != null)
            {
                UnityEngine.Object.Destroy(Owner.GetModule<Agents.AgentModule>().FriendHighlighting.gameObject);
            }
            UpdateParticles();
        }
    }
}
