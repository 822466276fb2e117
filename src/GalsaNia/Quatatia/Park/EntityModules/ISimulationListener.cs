/*
 * Listener contract with one call that takes a ParkState and one parameterless update call.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
  using GalsaNia.Quatatia.Park.Simulation;


  public interface ISimulationListener {
    void AdvanceSimulation(ParkState state);
    void UpdateSimulation();
  }
}
