using System;
using UnityEngine;

namespace GalsaNia.Core.DataBinding
{
    // A property of a component, picked in the editor and read at run time.
    [Serializable]
    public class PropertyReference
    {
        public Component Target;
        public string PropertyName;

        // The property's current value; null when no target or no such property is set.
        public object Get()
        {
            if (Target == null || string.IsNullOrEmpty(PropertyName))
            {
                return null;
            }

            var property = Target.GetType().GetProperty(PropertyName);
            return property != null ? property.GetValue(Target, null) : null;
        }
    }
}
