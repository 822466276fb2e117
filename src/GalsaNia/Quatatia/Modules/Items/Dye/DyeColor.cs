/*
 * None comes first, so it is the enum's default value.
 */
namespace GalsaNia.Quatatia.Modules.Items.Dye
{
    public enum DyeColor
    {
        None,

        Red,
        Green,
        Blue,
        Yellow,
        Orange,
        Violet,
        Turquoise,
        Black,
        r_exclusive_red,
    }
}
