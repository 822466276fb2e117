

/*
 * Exposes own, friend and current instances, whether the own instance is current, switching state,
 * and a focus-and-spawn component.
 */
namespace GalsaNia.Quatatia.Park
{
	public interface IInstanceManager
  {
		Instance Own { get; }

		Instance Friend { get; }

		Instance Current { get; }
	
		bool IsOwn { get; }

		bool Switching { get; }

	    FocusAndSpawnComponent FocusAndSpawnComponent { get; }
	}
}
