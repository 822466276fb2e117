namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tools
{
    /// <summary>
    /// The equipment manager for tool products.
    /// </summary>
    public interface IToolsManager : ISpecificEquipmentManager
    {
    }
}
