/*
 * Invoke walks from this transform up through each parent to the root. On each object, it checks
 * every MonoBehaviour in GetComponents order through reflection, for public and non-public
 * instance methods alike. The first match is invoked and the search ends, so a nearer object wins
 * over its parents, and an earlier component wins over a later one on the same object. With no
 * match anywhere, it only logs a warning.
 */
using System.Reflection;
using UnityEngine;

namespace GalsaNia.Scripts.DI
{
    // Calls a method by name on the first behaviour, on this object or above it, that has a method of
    // that name taking the given arguments.
    public class BubblingAction : MonoBehaviour
    {
        private const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public string functionName;

        public void Invoke(string functionName, params object[] args)
        {
            // A null or empty name returns without searching or logging.
            if (string.IsNullOrEmpty(functionName))
            {
                return;
            }

            for (var current = transform; current != null; current = current.parent)
            {
                foreach (var behaviour in current.GetComponents<MonoBehaviour>())
                {
                    var method = FindMethod(behaviour, functionName, args);
                    if (method != null)
                    {
                        method.Invoke(behaviour, args);
                        return;
                    }
                }
            }
            Debug.LogWarning("BubblingAction: no receiver for " + functionName + " above " + name);
        }

        private static MethodInfo FindMethod(MonoBehaviour behaviour, string functionName, object[] args)
        {
            // Unity's == also reports destroyed components as null, so they are skipped.
            if (behaviour == null)
            {
                return null;
            }

            foreach (var method in behaviour.GetType().GetMethods(MethodFlags))
            {
                if (method.Name != functionName)
                {
                    continue;
                }
                var parameters = method.GetParameters();
                // Overloads with another parameter count are skipped. Invoke("Open", 3) checks
                // only one-parameter methods named Open.
                if (parameters.Length != args.Length)
                {
                    continue;
                }
                var fits = true;
                for (var i = 0; i < parameters.Length && fits; i++)
                {
                    // A null argument fits only reference-type parameters. Any other argument must
                    // be an instance of the parameter type, so a derived object fits a base-type
                    // parameter, but no conversion is tried: a boxed int does not fit a long.
                    fits = args[i] == null ? !parameters[i].ParameterType.IsValueType : parameters[i].ParameterType.IsInstanceOfType(args[i]);
                }
                if (fits)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
