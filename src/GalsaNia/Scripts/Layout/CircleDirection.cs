/*
 * Winding direction for circular layouts, with Counterclockwise as zero.
 */
namespace GalsaNia.Scripts.Layout
{
    public enum CircleDirection
    {
        Counterclockwise,
        Clockwise
    }
}
