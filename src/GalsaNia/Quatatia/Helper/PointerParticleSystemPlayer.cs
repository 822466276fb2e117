/*
 * Plays the inspector-assigned particle system whenever PlayParticleSystem is called, and also
 * holds a list of obscuring objects.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{

  public class PointerParticleSystemPlayer : MonoBehaviour
  {
    public ParticleSystem ParticleSystemToPlay;
    public GameObject[] ObscuringObjects;

    public void PlayParticleSystem()
    {
      ParticleSystemToPlay.Play();
    }
  }
}
