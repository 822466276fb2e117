/*
 * Chamber module contract that exposes its chamber data, two status flags and an open call.
 */
namespace Quatatia.Modules.Container {
  public interface IContainerChamberModule {
    IContainerChamber Data { get; }
    
    bool ActionRequired { get; }
    
    bool NewContent { get; }
    
    void OpenChamber();
  }
}
