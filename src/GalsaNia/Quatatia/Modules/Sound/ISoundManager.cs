/*
 * Plays named sounds on a given or default audio source. The second overload adds a maximum delay
 * and makes every argument required.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{
  public interface ISoundManager
  {
    void SetDefaultAudioSource(AudioSource source);
    void PlaySound(string name, AudioSource source = null, bool ignoreAlreadyPlaying = false);
    void PlaySound(string name, float maxDelay, AudioSource source, bool ignoreAlreadyPlaying);
  }
}
