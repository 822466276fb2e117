using GalsaNia.Quatatia.Modules.Sound;

namespace Assets.Quatatia.Park.Factories
{
    /// <summary>
    /// Entity module that plays an entity's sounds through the sound manager.
    /// </summary>
    public class SoundModule
    {
        private readonly ISoundManager _soundManager;

        public SoundModule(ISoundManager soundManager)
        {
            _soundManager = soundManager;
        }

        public void PlaySound(string soundName)
        {
            if (_soundManager != null && !string.IsNullOrEmpty(soundName))
            {
                _soundManager.PlaySound(soundName);
            }
        }
    }
}
