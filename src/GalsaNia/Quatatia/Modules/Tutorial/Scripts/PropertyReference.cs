using System;
using System.Reflection;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    /// <summary>
    /// Points at a property (or field) of an object set in the inspector, e.g. the product id of a
    /// view model, and reads its current value. Without a target or name the value is null.
    /// </summary>
    [Serializable]
    public class PropertyReference
    {
        public UnityEngine.Object Target;
        public string Property;

        public object Get()
        {
            if (Target == null || string.IsNullOrEmpty(Property))
            {
                return null;
            }

            Type type = Target.GetType();
            PropertyInfo property = type.GetProperty(Property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property != null)
            {
                return property.GetValue(Target, null);
            }

            FieldInfo field = type.GetField(Property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return field != null ? field.GetValue(Target) : null;
        }
    }
}
