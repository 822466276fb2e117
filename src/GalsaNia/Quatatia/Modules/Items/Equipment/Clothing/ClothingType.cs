namespace GalsaNia.Quatatia.Modules.Items.Equipment.Clothing
{
    /// <summary>
    /// Defines the different clothing types.
    /// </summary>
    public enum ClothingType
    {
        /// <summary>
        /// None marks items that are not clothing.
        /// </summary>
        None,
        Accessory,
        Cloth,
        Shoe,
        Bag
    }
}
