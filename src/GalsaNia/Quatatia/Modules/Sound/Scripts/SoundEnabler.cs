/*
 * Mutes or unmutes all audio whenever a SettingsChangedMessage arrives, following its SoundEnabled
 * flag.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
    public class SoundEnabler : MonoBehaviour
    {
        private void Awake()
        {
            var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            messageBus.Subscribe<SettingsChangedMessage>(OnSettingsChanged);
        }

        private void OnSettingsChanged(SettingsChangedMessage message)
        {
            // AudioListener.volume is global, so this affects every audio source in the scene.
            AudioListener.volume = message.Settings.SoundEnabled ? 1 : 0;
        }
    }
}
