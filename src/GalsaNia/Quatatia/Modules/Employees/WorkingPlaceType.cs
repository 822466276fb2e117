/*
 * Models a fixed set of workplace kinds as a string-backed enum: the static constructor creates
 * one instance per name through Add, which records it in a shared dictionary keyed by that name.
 * Strings convert to instances only by lookup in that dictionary, so only registered names
 * convert. Equality and hashing go by the name, and the == operators treat any null operand as
 * unequal.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class WorkingPlaceType
    {
        public string TypeString { get; private set; }

        /// <summary>
        /// Private, so new instances can only come from Add.
        /// </summary>
        private WorkingPlaceType(string type)
        {
            TypeString = type;
        }

        /// <summary>
        /// The static initializer runs before the static constructor body, so the dictionary exists
        /// when the constructor calls Add.
        /// </summary>
        private static Dictionary<string, WorkingPlaceType> _types
            = new Dictionary<string, WorkingPlaceType>();

        protected static WorkingPlaceType Add(string type)
        {
            WorkingPlaceType result = new WorkingPlaceType(type);
            // Dictionary.Add throws on a duplicate key, so each name can be registered only once.
            _types.Add(type, result);
            return result;
        }

        public static WorkingPlaceType RESEARCH_SLOT { get; private set; }
        public static WorkingPlaceType PRODUCTION_SLOT { get; private set; }
        public static WorkingPlaceType MATERIAL_SUPPLIER { get; private set; }
        public static WorkingPlaceType BUILDING { get; private set; }
        public static WorkingPlaceType CONSTRUCTION { get; private set; }
        public static WorkingPlaceType ANIMAL_HUNT { get; private set; }
        public static WorkingPlaceType ANIMAL_LOOT { get; private set; }
        public static WorkingPlaceType ANIMAL_TAME { get; private set; }
        public static WorkingPlaceType ANIMAL_COLLECT { get; private set; }
        public static WorkingPlaceType ENCLOSURE_FEED { get; private set; }
        public static WorkingPlaceType FIELD { get; private set; }
        public static WorkingPlaceType PRAY { get; private set; }
        public static WorkingPlaceType UPGRADE_BUILDING { get; private set; }
        public static WorkingPlaceType REPAIR_SLOT { get; private set; }
        public static WorkingPlaceType NONE { get; private set; }

        static WorkingPlaceType()
        {
            PRODUCTION_SLOT = Add("production_slot");
            RESEARCH_SLOT = Add("research_slot");
            MATERIAL_SUPPLIER = Add("material_supplier");
            BUILDING = Add("building");
            CONSTRUCTION = Add("construction");
            ANIMAL_HUNT = Add("animal_hunt");
            ANIMAL_LOOT = Add("animal_loot");
            ANIMAL_TAME = Add("animal_tame");
            ANIMAL_COLLECT = Add("animal_collect");
            ENCLOSURE_FEED = Add("enclosure_feed");
            FIELD = Add("field");
            PRAY = Add("pray");
            UPGRADE_BUILDING = Add("upgrade_building");
            REPAIR_SLOT = Add("repair_slot");
            NONE = Add("none");
        }

        public override bool Equals(object obj)
        {
            if (obj is WorkingPlaceType)
            {
                WorkingPlaceType type = (WorkingPlaceType)obj;
                // Two instances are equal when their names match, so the result agrees with
                // GetHashCode, which hashes the same name.
                if (type.TypeString != null && type.TypeString.Equals(this.TypeString))
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.TypeString.GetHashCode();
        }

        public static implicit operator WorkingPlaceType(string s)
        {
            // The lookup is case-sensitive: "field" returns FIELD, while "Field" falls through to
            // the exception. A null string makes ContainsKey throw ArgumentNullException instead.
            if (_types.ContainsKey(s))
            {
                return _types[s];
            }
            throw new System.InvalidCastException("Cannot cast " + s + " to WorkingPlaceType: no type found for " + s);
        }

        public static bool operator ==(WorkingPlaceType a, WorkingPlaceType b)
        {
            // Even two null references compare as unequal here, so the matching != returns true
            // for them.
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator ==(WorkingPlaceType a, string b)
        {
            if ((object)a == null || b == null)
            {
                return false;
            }
            // Compares against the raw name, so FIELD == "field" is true without any conversion.
            return a.TypeString.Equals(b);
        }

        public static bool operator !=(WorkingPlaceType a, WorkingPlaceType b)
        {
            // Negates ==, so a null operand makes this true.
            return !(a == b);
        }

        public static bool operator !=(WorkingPlaceType a, string b)
        {
            return !(a == b);
        }
    }
}
