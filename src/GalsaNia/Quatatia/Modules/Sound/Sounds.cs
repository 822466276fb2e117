/*
 * Names of sound clips kept as constants for calls to PlaySound.
 */
namespace GalsaNia.Quatatia.Modules.Sound
{
    internal class Sounds
    {
        public const string ACCELERATE_BUILDING = "haemmern_sound";
        public const string PLACE_BUILDING = "gebaeude_platzieren_sound";
    }
}
