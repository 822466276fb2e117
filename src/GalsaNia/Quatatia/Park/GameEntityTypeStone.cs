/*
 * Provides a fixed set of entity type instances, created once in the static constructor, each
 * wrapping a type string. The protected constructor and private setters keep the set from being
 * extended or reassigned from outside. The strings do not always match the property names:
 * DECORATIONS uses "decoration" and MATERIAL_SUPPLIER uses "materialSupplier".
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Park
{
    public class GameEntityTypeStone : GameEntityType
    {
	    public static GameEntityType ANIMALS { get; private set; }
	    public static GameEntityType BUILDINGS { get; private set; }
        public static GameEntityType CONSTRUCTIONS { get; private set; }
	    public static GameEntityType DECORATIONS { get; private set; }
	    public static GameEntityType Pets { get; private set; }
        public static GameEntityType ENCLOSURES { get; private set; }
	    public static GameEntityType MATERIAL_SUPPLIER { get; private set; }
	    public static GameEntityType EMPLOYEES { get; private set; }
        public static GameEntityType FIELD { get; private set; }
        public static GameEntityType EVENTBUILDING { get; private set; }
        public static GameEntityType CONTAINER { get; private set; }

        /// <summary>
        /// The runtime runs this before any of these properties is first read, so none of them is
        /// observed as null.
        /// </summary>
        static GameEntityTypeStone()
        {
            ANIMALS = new GameEntityTypeStone("animals");
            BUILDINGS = new GameEntityTypeStone("buildings");
            DECORATIONS = new GameEntityTypeStone("decoration");
            Pets = new GameEntityTypeStone("Pets");
            ENCLOSURES = new GameEntityTypeStone("enclosures");
            MATERIAL_SUPPLIER = new GameEntityTypeStone("materialSupplier");
            CONSTRUCTIONS = new GameEntityTypeStone("constructions");
            EMPLOYEES = new GameEntityTypeStone("employees");
            FIELD = new GameEntityTypeStone("field");
            EVENTBUILDING = new GameEntityTypeStone("eventBuilding");
            CONTAINER = new GameEntityTypeStone("container");
        }
        
        protected GameEntityTypeStone(string type) : base(type)
        {
        }
    }
}
