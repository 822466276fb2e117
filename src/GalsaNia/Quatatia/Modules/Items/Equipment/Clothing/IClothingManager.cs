namespace GalsaNia.Quatatia.Modules.Items.Equipment.Clothing
{
    /// <summary>
    /// The equipment manager for clothing products.
    /// </summary>
    public interface IClothingManager : ISpecificEquipmentManager
    {
    }
}
