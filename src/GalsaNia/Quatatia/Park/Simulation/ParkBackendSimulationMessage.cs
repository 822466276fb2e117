/*
 * Carries one ParkSimulationResponse over the message bus. The sender goes to MessageBase, and the
 * response is set only here.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Park.Simulation
{
    // The server's answer to a simulation step.
    public class ParkBackendSimulationMessage : MessageBase
    {
        public ParkBackendSimulationMessage(object sender, ParkSimulationResponse simulation) : base(sender)
        {
            Simulation = simulation;
        }

        public ParkSimulationResponse Simulation { get; private set; }
    }
}
