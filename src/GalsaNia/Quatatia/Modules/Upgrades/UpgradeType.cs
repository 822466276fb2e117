/*
 * Implements a string-backed enumeration of upgrade kinds. The static constructor registers five
 * named instances in a private dictionary keyed by their string, and other strings convert to an
 * instance only through that dictionary. Equality and hashing use the string, not the reference. A
 * Json.NET converter writes the string and reads it back through the same lookup, so serialized
 * values round-trip to the registered instances.
 */
using Newtonsoft.Json;
using System.Security.Policy;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    [Serializable]
    [JsonObject]
    public class UpgradeType
    {
        #region Static Instances
        private static Dictionary<string, UpgradeType> _types;
        public static UpgradeType NONE { get; private set; }
        public static UpgradeType PRODUCTION_SLOT { get; private set; }
        public static UpgradeType PRODUCTION_CAP { get; private set; }
        public static UpgradeType ENERGY_CAP { get; private set; }
        public static UpgradeType EXPERIENCE_FACTOR { get; private set; }

        /// <summary>
        /// Registration order has no effect; registering the same string a second time would make
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        static UpgradeType()
        {
            _types = new Dictionary<string, UpgradeType>();
            NONE = UpgradeType.Add("none");
            PRODUCTION_SLOT = UpgradeType.Add("production_slot");
            PRODUCTION_CAP = UpgradeType.Add("production_cap");
            ENERGY_CAP = UpgradeType.Add("energy_cap");
            EXPERIENCE_FACTOR = UpgradeType.Add("experience_factor");
        }
        #endregion

        #region Instantiation
        /// <summary>
        /// The constructor is private, so instances exist only through Add.
        /// </summary>
        private UpgradeType(string type)
        {
            TypeString = type;
        }

        public string TypeString { get; private set; }
        #endregion





        protected static UpgradeType Add(string type)
        {
            UpgradeType item = new UpgradeType(type);
            _types.Add(type, item);
            return item;

        }

        #region Overrides and casting

        public override bool Equals(object obj)
        {
            if (obj is UpgradeType)
            {
                UpgradeType status = (UpgradeType)obj;
                // Equal whenever both TypeStrings match, even for two different instances.
                if (status.TypeString != null && status.TypeString.Equals(TypeString))
                {
                    return true;
                }
            }
            return false;

        }

        public override int GetHashCode()
        {
            // Hashes the string so that equal instances share a hash, keeping them consistent as
            // dictionary keys.
            return TypeString.GetHashCode();
        }

        /// <summary>
        /// Lets a plain string be used as an UpgradeType. Only registered strings convert, and any
        /// other string throws InvalidCastException.
        /// </summary>
        public static implicit operator UpgradeType(string s)
        {
            if (_types.ContainsKey(s))
            {
                return _types[s];
            }
            throw new InvalidCastException("Cannot cast " + s + " to SkillType: no type found for " + s);
        }

        /// <summary>
        /// Two nulls compare as equal here; a null and a non-null compare as unequal.
        /// </summary>
        public static bool operator ==(UpgradeType a, UpgradeType b)
        {
            if ((object)a == null || (object)b == null)
            {
                return (object)a == (object)b;
            }
            return a.Equals(b);
        }

        /// <summary>
        /// Unlike the UpgradeType overload, a null on either side is always unequal, even when both
        /// are null. A non-null string that is not registered throws instead of returning false.
        /// </summary>
        public static bool operator ==(UpgradeType a, string b)
        {
            if ((object)a == null || b == null)
            {
                return false;
            }

            if (!_types.ContainsKey(b))
            {
                throw new InvalidCastException("Cannot cast " + b + " to SkillType: no type found for " + b);
            }

            return a.Equals(_types[b]);
        }

        public static bool operator !=(UpgradeType a, UpgradeType b)
        {
            return !(a == b);
        }

        public static bool operator !=(UpgradeType a, string b)
        {
            return !(a == b);
        }
        #endregion


    }

    public class UpgradeTypeConverter : JsonConverter
    {

        public UpgradeTypeConverter()
        {

        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((UpgradeType)value).TypeString);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // String tokens go through the implicit cast, so unknown strings throw. A JSON null
            // becomes NONE rather than null.
            if (reader.TokenType == JsonToken.String)
            {
                string val = (string)reader.Value;
                return (UpgradeType)val;
            }
           else if(reader.TokenType == JsonToken.Null)
            {
                return UpgradeType.NONE;
            }


            // Any other token kind yields null.
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact UpgradeType type is claimed; subclasses are not.
            return typeof(UpgradeType) == objectType;
        }
    }
}
