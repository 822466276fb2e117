/*
 * Lifecycle contract that the module interfaces in this document extend, with registration,
 * game-initialized and dispose hooks.
 */
namespace Alvario.Modules.Core {
  public interface IModule {
		void OnRegister();
		void OnGameInitialized();
		void Dispose();
	}
}
