namespace GalsaNia.Quatatia.Modules.Items.Equipment.Weapons
{
	/// <summary>
	/// The equipment manager for weapon products.
	/// </summary>
	public interface IWeaponsManager : ISpecificEquipmentManager
	{
	}
}
