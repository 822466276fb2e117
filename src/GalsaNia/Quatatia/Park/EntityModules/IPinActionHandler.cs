/*
 * Single-method contract that receives a PinConfig when a pin action is committed.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
  using Modules.Pins;
  
  
  public interface IPinActionHandler {
    void CommitPinAction(PinConfig pinConfig);
  }
  
}
