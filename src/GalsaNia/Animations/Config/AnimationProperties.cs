using System;
using System.Collections.Generic;
using System.Globalization;

namespace GalsaNia.Animations.Config
{
    /// <summary>
    /// The named values of an animation config, kept as text and read as the type asked for.
    /// A missing or unreadable value gives the default.
    /// </summary>
    public class AnimationProperties
    {
        private readonly Dictionary<string, string> _values;

        public AnimationProperties(IDictionary<string, string> values)
        {
            _values = values != null ? new Dictionary<string, string>(values) : new Dictionary<string, string>();
        }

        public T GetProperty<T>(string name, T defaultValue = default(T))
        {
            string text;
            if (name == null || !_values.TryGetValue(name, out text) || text == null)
            {
                return defaultValue;
            }

            try
            {
                if (typeof(T) == typeof(bool))
                {
                    // "1" counts as true, like the server's booleans.
                    return (T)(object)(text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase));
                }
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
        }
    }
}
