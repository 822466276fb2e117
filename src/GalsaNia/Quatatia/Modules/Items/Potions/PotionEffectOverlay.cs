/*
 * Plays every child particle system while potion targeting is active and stops them when it ends.
 * It does this by listening on the message bus for the started and ended messages that
 * PotionEffectInputMode publishes.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    public class PotionEffectOverlay : MonoBehaviour
    {

        private IMessageBus _messageBus;
        private MessageSubscriptionToken _startedToken;
        private MessageSubscriptionToken _endedToken;

        public PotionEffectOverlay()
        {
        }

        protected void Awake()
        {
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            _startedToken = _messageBus.Subscribe<PotionEffectInputModeStartedMessage>(OnPotionEffectInputModeStarted);
            _endedToken = _messageBus.Subscribe<PotionEffectInputModeEndedMessage>(OnPotionEffectInputModeEnded);
        }

        /// <summary>
        /// The tokens from Awake are released here so the bus no longer calls into a destroyed
        /// component.
        /// </summary>
        protected void OnDestroy()
        {
            if (_messageBus != null)
            {
                _messageBus.Unsubscribe<PotionEffectInputModeStartedMessage>(_startedToken);
                _messageBus.Unsubscribe<PotionEffectInputModeEndedMessage>(_endedToken);
            }
        }

        private void OnPotionEffectInputModeStarted(PotionEffectInputModeStartedMessage msg)
        {
            // Children are looked up on each message, so systems added later are included; this
            // overload skips children on inactive game objects.
            ToggleParticleSystems(gameObject.GetComponentsInChildren<ParticleSystem>(), true);
        }

        private void OnPotionEffectInputModeEnded(PotionEffectInputModeEndedMessage msg)
        {
            ToggleParticleSystems(gameObject.GetComponentsInChildren<ParticleSystem>(), false);
        }

        /// <summary>
        /// Play or Stop is called on every system found, whatever state it is currently in.
        /// </summary>
        private void ToggleParticleSystems(IEnumerable<ParticleSystem> systems, bool play)
        {
            foreach (ParticleSystem ps in systems)
            {
                if (play)
                {
                    ps.Play();
                }
                else
                {
                    ps.Stop();
                }
            }
        }

    }
}
