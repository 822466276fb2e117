/*
 * Returns a float boost for a given WorkingPlaceType.
 */
namespace Quatatia.Modules.Boost {
  using GalsaNia.Quatatia.Modules.Employees;
  
  public interface IBoostManager {
    
    float GetBoostForWorkingPlace(WorkingPlaceType workingPlace);
  }
}
