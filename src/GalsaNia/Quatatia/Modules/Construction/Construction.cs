/*
 * Lock states, and the categories a construction plan can belong to.
 */
namespace GalsaNia.Quatatia.Modules.Construction
{
	public enum LockType
	{
		unlocked,
		locked
	}

	public enum ConstructionCategory
	{
		Building,
		Field,
		Enclosure,
		Decoration,
        FriendShop,
		PaymentItem,
		EventBuilding
	}
}
