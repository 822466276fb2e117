/*
 * Jobs an animal in the park can have, with None as zero.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    public enum AnimalJob
    {
        None,
        Collect,
        Tame,
        Loot
    }
}
