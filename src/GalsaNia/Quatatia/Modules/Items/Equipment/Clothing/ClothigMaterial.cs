namespace GalsaNia.Quatatia.Modules.Items.Equipment.Clothing
{
    /// <summary>
    /// Defines the different clothing materials.
    /// </summary>
    public enum ClothigMaterial
    {
        /// <summary>
        /// Custom marks materials without a fixed look.
        /// </summary>
        Fur,
        Leaf,
        Leather,
        Custom,
        Zebra,
        FlintStone,
        Giraffe,
        Leopard,
        Cheetah
    }
}
