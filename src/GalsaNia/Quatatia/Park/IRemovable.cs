/*
 * Single bool query named Removable.
 */
namespace GalsaNia.Quatatia.Park
{
  public interface IRemovable {
    bool Removable();
  }
}
