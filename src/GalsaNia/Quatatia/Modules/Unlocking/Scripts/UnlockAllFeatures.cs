/*
 * Unlocks, through the unlock manager, every UnlockableFeatureButton below this object that is not
 * yet unlocked, including inactive ones.
 */
namespace GalsaNia.Quatatia.Modules.Unlocking.Scripts
{
	using GalsaNia.Core.Service;
	using UnityEngine;
	public class UnlockAllFeatures : MonoBehaviour
	{
		public void UnlockAll()
		{
			// Collects the newly unlocked ids as quoted, comma-separated lines. A log is written
			// only when at least one id was actually unlocked.
			var tmp2 = string.Empty;
			var unlockables = GetComponentsInChildren<UnlockableFeatureButton>(true);
			if (unlockables.Length > 0)
			{
				var manager = ServiceLocator.Instance.GetService<IUnlockManager>();
				foreach (var unlockable in unlockables)
				{
					if (!manager.IsObjectUnlocked(unlockable.Id))
					{
						tmp2 += "\"" + unlockable.Id + "\",\n";
						manager.UnlockObject(unlockable.Id);
					}
				}

				if (!string.IsNullOrEmpty(tmp2))
				{
					Debug.Log("[Unlock]" + tmp2);
				}
			}
		}
	}
}
