/*
 * Single-method contract that receives the dragged object as an untyped object.
 */
namespace GalsaNia.Quatatia.Park.EntityModules
{
  public interface IEntityDropHandler
  {
    void HandleDrop(object draggedObject);
  }
}
