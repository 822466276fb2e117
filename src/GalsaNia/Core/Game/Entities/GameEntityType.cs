using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GalsaNia.Core.Game.Entities
{
    // A named kind of entity. Each name has one instance, which a cast from the name finds again.
    public class GameEntityType
    {
        private static readonly Dictionary<string, GameEntityType> _types = new Dictionary<string, GameEntityType>();

        protected GameEntityType(string type)
        {
            TypeString = type;
            _types[type] = this;
        }

        public string TypeString { get; private set; }

        // Null for a name no type was made with. The types are made by the static constructors
        // of the subclasses, which run here first if no subclass has been used yet.
        public static explicit operator GameEntityType(string type)
        {
            if (type == null)
            {
                return null;
            }

            GameEntityType result;
            if (!_types.TryGetValue(type, out result))
            {
                foreach (var subclass in typeof(GameEntityType).Assembly.GetTypes().Where(each => each.IsSubclassOf(typeof(GameEntityType))))
                {
                    RuntimeHelpers.RunClassConstructor(subclass.TypeHandle);
                }

                _types.TryGetValue(type, out result);
            }

            return result;
        }

        public static implicit operator string(GameEntityType type)
        {
            return type == null ? null : type.TypeString;
        }

        public override bool Equals(object obj)
        {
            var other = obj as GameEntityType;
            return other != null && other.TypeString == TypeString;
        }

        public override int GetHashCode()
        {
            return TypeString == null ? 0 : TypeString.GetHashCode();
        }
    }
}
