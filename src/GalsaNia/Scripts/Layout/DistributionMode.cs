/*
 * How items are distributed in a layout: the default way or with an even offset.
 */
namespace GalsaNia.Scripts.Layout
{
    public enum DistributionMode
    {
        Default,
        EvenOffset
    }
}
