/*
 * Visitor cap levels with explicit values from 1 to 3.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
  public enum VisitorCap
  {
        None = 1,
        Medium = 2,
        High = 3
  }
}
