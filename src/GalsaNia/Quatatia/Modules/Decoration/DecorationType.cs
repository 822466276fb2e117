/*
 * Whether a decoration is a plain object or a time skip.
 */
namespace GalsaNia.Quatatia.Modules.Decoration
{
    public enum DecorationType
    {
        Object,
        TimeSkip
    }
}
