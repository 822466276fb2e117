/*
 * Plays or stops its particle system, and can also enable or disable an AudioSource on the same
 * object. It uses the same required and forbidden flag rule as VisualStateComponent, checked
 * against the nearest IVisualGameEntityBinding.
 */
using GalsaNia.Scripts.Rendering;
using UnityEngine;

[RequireComponent (typeof(ParticleSystem))]
public class VisualStateParticleSystemComponent : MonoBehaviour, IVisualStateComponent
{
    public string[] RequiredStateFlags = new string[0];
    public string[] ForbiddenStateFlags = new string[0];

    /// <summary>
    /// When this is false, any AudioSource is left alone.
    /// </summary>
    public bool IncludeAudioSource = false;

    private IVisualGameEntityBinding _entityBinding;
    private ParticleSystem _particleSystem;
    private AudioSource _audioSource = null;

    public void Start()
    {
        _entityBinding = gameObject.GetComponentInParent<IVisualGameEntityBinding>();
        _particleSystem = gameObject.GetComponent<ParticleSystem>();
        _audioSource = gameObject.GetComponent<AudioSource>();
    }

    public void UpdateVisualState()
    {
        if(_entityBinding != null && _particleSystem != null)
        {
            var stateGiven = IsStateGiven();

            // Play and Stop run only when the state changes. By default they also act on child
            // particle systems, and Stop lets particles already emitted finish.
            if(stateGiven && !_particleSystem.isPlaying)
            {
                _particleSystem.Play();
            }
            else if(!stateGiven && _particleSystem.isPlaying)
            {
                _particleSystem.Stop();
            }

            // Audio is checked apart from the particle change, so its enabled state is put right
            // on each update even when the particles did not change.
            if(IncludeAudioSource && _audioSource != null)
            {
                if(stateGiven && !_audioSource.enabled)
                {
                    _audioSource.enabled = true;
                }
                else if(!stateGiven && _audioSource.enabled)
                {
                    _audioSource.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Every required flag must be reported and none of the forbidden ones; empty arrays give true.
    /// </summary>
    private bool IsStateGiven()
    {
        foreach (var requiredState in RequiredStateFlags)
        {
            if(!_entityBinding.HasStateFlag(requiredState))
            {
                return false;
            }
        }

        foreach (var forbiddenState in ForbiddenStateFlags)
        {
            if(_entityBinding.HasStateFlag(forbiddenState))
            {
                return false;
            }
        }

        return true;
    }
}
