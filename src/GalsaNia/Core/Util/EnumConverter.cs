using System;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.Util
{
    /// <summary>
    /// Turns enum names from data into enum values. A name that matches no member gives the
    /// enum's default value (its first member) and a warning.
    /// </summary>
    public static class EnumConverter<T> where T : struct
    {
        public static T Convert(string value, bool ignoreCase)
        {
            T result;
            if (value != null && Enum.TryParse(value.Trim(), ignoreCase, out result) && Enum.IsDefined(typeof(T), result))
            {
                return result;
            }

            Logger.Log("[EnumConverter]'" + value + "' is no value of " + typeof(T).Name, LogLevel.Warning);
            return default(T);
        }
    }
}
