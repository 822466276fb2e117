/*
 * Shows or hides this object's renderer, and its collider if it has one. It does this based on
 * whether the nearest IVisualGameEntityBinding on this object or its parents reports every
 * required flag and none of the forbidden ones. Start stores those references, and
 * UpdateVisualState applies the rule.
 */
using GalsaNia.Scripts.Rendering;
using UnityEngine;

[RequireComponent (typeof(Renderer))]
public class VisualStateComponent: MonoBehaviour, IVisualStateComponent
{
    public string[] RequiredStateFlags = new string[0];
    public string[] ForbiddenStateFlags = new string[0];

    private IVisualGameEntityBinding _entityBinding;
    private Renderer _meshRenderer;
    private Collider _collider;

    public void Start()
    {
        _entityBinding = gameObject.GetComponentInParent<IVisualGameEntityBinding>();
        _meshRenderer = gameObject.GetComponent<Renderer>();
        _collider = gameObject.GetComponent<Collider>();
    }

    public void UpdateVisualState()
    {
        // Before Start runs, or when no binding was found, the call does nothing.
        if(_entityBinding != null && _meshRenderer != null)
        {
            var stateGiven = IsStateGiven();

            // Only changes are applied, and the collider follows only then, so a collider switched
            // elsewhere is not put back while the renderer state stays the same.
            if(stateGiven && !_meshRenderer.enabled)
            {
                _meshRenderer.enabled = true;

                if(_collider != null)
                {
                    _collider.enabled = true;
                }
            }
            else if(!stateGiven && _meshRenderer.enabled)
            {
                _meshRenderer.enabled = false;

                if(_collider != null)
                {
                    _collider.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Empty arrays give true, so the object stays shown. Required ["open"] with forbidden
    /// ["broken"] shows it only when open is reported and broken is not.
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
