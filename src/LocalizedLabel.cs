/*
 * Localizes a Unity UI Text at Awake. It passes the label, a selector for its text, its current
 * text and the parameters built from the inspector list to the localization service's
 * GetStringLazyInit. RefreshTranslation repeats this on demand.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedLabel : MonoBehaviour
{
    private ILocalization _loca;

    private Text _label;

    public List<LocaParameter> Parameters;

    void Awake()
    {
        // Both the service and the Text component must exist before the first refresh, so they are
        // looked up here first.
        _loca = ServiceLocator.Instance.GetService<ILocalization>();
        _label = GetComponent<Text>();
        RefreshTranslation();
    }

    public void RefreshTranslation()
    {
        // Parameters are rebuilt on each call, so changes to the Parameters list take effect on
        // the next refresh.
        _loca.GetStringLazyInit(_label, label => label.text, _label.text, convertParamsToDict());
    }

    private Dictionary<string, string> convertParamsToDict()
    {
        // Stays null when the list is null or empty. A duplicate key makes Add throw, since each
        // key may appear only once.
        Dictionary<string, string> parameters = null;
        if (Parameters != null && Parameters.Count > 0)
        {
            parameters = new Dictionary<string, string>();
            foreach (LocaParameter param in Parameters)
            {
                string key = param.key;
                string val = param.defaultValue;
                parameters.Add(key, val);
            }
        }

        return parameters;
    } 
}

[System.Serializable]
public class LocaParameter
{
    public string key;
    public string defaultValue;

    public LocaParameter(string key, string defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }
}
