/*
 * Plays the particle overlay for a time skip while its input mode runs. A start message plays the
 * particles under the first overlay whose type matches, and an end message stops the particles of
 * every overlay.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards.TimeSkip
{
    public class TimeSkipOverlays : MonoBehaviour
	{
        public List<TimeSkipOverlayEffect> Overlays;

        private IMessageBus _messageBus;

        protected void Awake()
        {
            // Subscribed in Awake, so the component must be awake before the first start message
            // for it to react.
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            _messageBus.Subscribe<TimeSkipInputModeStartedMessage>(OnTimeSkipInputModeStarted);
            _messageBus.Subscribe<TimeSkipInputModeEndedMessage>(OnTimeSkipInputModeEnded);
        }

        private void OnTimeSkipInputModeStarted(TimeSkipInputModeStartedMessage msg)
        {
            // A type with no overlay in the list plays nothing.
            TimeSkipOverlayEffect overlay = Overlays.FirstOrDefault(o => o.TimeSkipType == msg.TimeSkipType);
            if (overlay != null)
            {
                ToggleParticleSystems(overlay.gameObject.GetComponentsInChildren<ParticleSystem>(), true);
            }
        }

        private void OnTimeSkipInputModeEnded(TimeSkipInputModeEndedMessage msg)
        {
            // Stops all overlays regardless of type, since the end message carries no type.
            foreach (TimeSkipOverlayEffect overlay in Overlays)
            {
                ToggleParticleSystems(overlay.gameObject.GetComponentsInChildren<ParticleSystem>(), false);
            }
        }

        private void ToggleParticleSystems(IEnumerable<ParticleSystem> systems, bool play)
        {
            foreach (ParticleSystem particleSystem in systems)
            {
                if (play)
                {
                    particleSystem.Play();
                }
                else
                {
                    particleSystem.Stop();
                }
            }
        }
    }
}
