/*
 * Holds shared wobble settings per entity kind. Every kind uses a 0.1 second duration, and each
 * magnitude moves only along y: decorations 0.3, enclosures and enclosure objects 0.2, buildings
 * and animals 0.1.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	public static class EntityEffectValues
	{
		public const float BUILDING_WOBBLE_DURATION = 0.1f;
		public const float ANIMAL_WOBBLE_DURATION = 0.1f;
		public const float DECORATION_WOBBLE_DURATION = 0.1f;
		public const float ENCLOSURE_WOBBLE_DURATION = 0.1f;
		public const float ENCLOSUREOBJECT_WOBBLE_DURATION = 0.1f;

		public static Vector3 BUILDING_WOBBLE_MAGNITUDE = new Vector3(0, 0.1f, 0);
		public static Vector3 ANIMAL_WOBBLE_MAGNITUDE = new Vector3(0, 0.1f, 0);
		public static Vector3 DECORATION_WOBBLE_MAGNITUDE = new Vector3(0, 0.3f, 0);
		public static Vector3 ENCLOSURE_WOBBLE_MAGNITUDE = new Vector3(0, 0.2f, 0);
		public static Vector3 ENCLOSUREOBJECT_WOBBLE_MAGNITUDE = new Vector3(0, 0.2f, 0);
	}
}
