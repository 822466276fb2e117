/*
 * Single-method contract that reports an entity hold-down through a bool result.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
  public interface IEntityHoldDownModule {
    bool EntityHeldDown();
  }
}
