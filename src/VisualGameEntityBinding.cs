/*
 * Answers state-flag questions for one bound entity. A flag holds when it was set by name on this
 * binding or when any of the entity's IVisualStateProvider modules reports it.
 */
using GalsaNia.Scripts.Rendering;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VisualGameEntityBinding: MonoBehaviour, IVisualGameEntityBinding
{
    private GalsaNia.Core.Game.Entities.GameEntity _entity;
    private IVisualStateProvider[] _visualStateModules;
    private readonly HashSet<string> _namedFlags = new HashSet<string>();

    /// <summary>
    /// Can be assigned only while nothing is bound; a second assignment throws until ClearEntity
    /// resets the binding. The value must not be null, because BindEntity reads its modules.
    /// </summary>
    public GalsaNia.Core.Game.Entities.GameEntity Entity
    {
        get
        {
            return _entity;
        }
        set
        {
            if (_entity != null)
            {
                throw new System.InvalidOperationException("VisualGameEntityBinding is not reusable");
            }

            _entity = value;
            BindEntity();
        }
    }

    public void ClearEntity()
    {
        _entity = null;
        _visualStateModules = null;
    }

    /// <summary>
    /// Takes a snapshot of the providers, so modules added to the entity later are not checked.
    /// </summary>
    private void BindEntity()
    {
        _visualStateModules = _entity.GetModules<IVisualStateProvider>().ToArray();
    }

    /// <summary>
    /// Setting a name twice keeps a single entry, so one UnsetNamedFlag call clears it.
    /// </summary>
    public void SetNamedFlag(string flagName)
    {
        if (!_namedFlags.Contains(flagName))
        {
            _namedFlags.Add(flagName);
        }
    }

    public void UnsetNamedFlag(string flagName)
    {
        _namedFlags.Remove(flagName);
    }

    /// <summary>
    /// After ClearEntity only named flags can be answered, because the module loop needs a bound
    /// entity.
    /// </summary>
    public bool HasStateFlag(string stateFlag)
    {
        //check named flags first
        if(_namedFlags.Contains(stateFlag))
        {
            return true;
        }

        //custom state only checks entity, will NOT evaluate state of component
        foreach (var module in _visualStateModules)
        {
            if (module.HasVisualState(stateFlag))
            {
                return true;
            }
        }
        
        return false;
    }
}
