/*
 * Click handler contract. EntityClicked receives an ownPark flag and returns a bool, and
 * ContextMenu names a Type.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
  using System;

  public interface IEntityClickedModule {
    bool EntityClicked(bool ownPark);
    bool AvoidContextMenuWhenHandled { get; }
    Type ContextMenu { get; }
  }
}
