/*
 * Extension method that uses reflection to copy property values from one object onto another,
 * matching properties by name.
 */
using System;
using System.Linq;
using System.Reflection;

namespace GalsaNia.Quatatia.Helper
{
  public static class Reflection
  {
    public static void CopyProperties(this object source, object destination)
    {
      // If any this null throw an exception
      if (source == null || destination == null)
        throw new System.Exception("Source or/and Destination Objects are null");
      // Getting the Types of the objects
      Type typeDest = destination.GetType();
      Type typeSrc = source.GetType();

      // Pairs each public property of the source type with the destination's public property of
      // the same name, or with null when no such property exists.
      var sourceProperties = typeSrc.GetProperties()
          .Select(srcProp => new { srcProp, targetProperty = typeDest.GetProperty(srcProp.Name) });
      // Keeps a pair only if the source property is readable and the destination has a
      // non-private, non-static setter whose type accepts the source type. For example, an int
      // source cannot go into a string property, but a string can go into an object property.
      var mixedProperties = sourceProperties
          .Where(a => a.srcProp.CanRead
              && a.targetProperty != null
              && (a.targetProperty.GetSetMethod(true) != null)
              && !a.targetProperty.GetSetMethod(true).IsPrivate
              && ((a.targetProperty.GetSetMethod(true).Attributes & MethodAttributes.Static) == 0)
              && a.targetProperty.PropertyType.IsAssignableFrom(a.srcProp.PropertyType));
      var selectedProperties = mixedProperties
          .Select(a => new { sourceProperty = a.srcProp, a.targetProperty });
      
      foreach (var a in selectedProperties)
        a.targetProperty.SetValue(destination, a.sourceProperty.GetValue(source, null), null);
    }
  }
}
