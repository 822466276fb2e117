/// <summary>
/// Adds IsUnlocked to IUnlockable. An object counts as unlocked if a construction plan for its id
/// has Lock set to unlocked; otherwise the unlock manager decides. The unlock manager is looked up
/// once and cached in a static field. The construction manager is looked up on every call, and the
/// plan check is skipped when that service is absent.
/// </summary>
public static class UnlockableExtension
{
	private static GalsaNia.Quatatia.Modules.Unlocking.IUnlockManager _manager;

	private static GalsaNia.Quatatia.Modules.Unlocking.IUnlockManager UnlockManager
	{
		get
		{
			if (_manager == null)
			{
				_manager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Unlocking.IUnlockManager>();
			}
			return _manager;
		}
	}

	public static bool IsUnlocked(this GalsaNia.Quatatia.Modules.Unlocking.IUnlockable unlockable)
	{
		GalsaNia.Quatatia.Modules.Construction.IConstructionManager constructionManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Construction.IConstructionManager>();
		if (constructionManager != null)
		{
			GalsaNia.Quatatia.Modules.Construction.IConstructionPlan plan = constructionManager.GetPlan(unlockable.Id.Value);
			if (plan != null && plan.Lock == GalsaNia.Quatatia.Modules.Construction.LockType.unlocked)
			{
				return true;
			}
		}
		return UnlockManager.IsObjectUnlocked(unlockable.Id);
	}
}
