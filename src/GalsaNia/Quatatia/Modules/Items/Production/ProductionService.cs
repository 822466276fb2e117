/*
 * Wraps the remote "products" service. Its public call object carries the completion and error
 * events that ProductionManager subscribes to. GetProductionSlotsForBuilding prepares a message
 * with the building instance id and queues it, so results arrive later through those events.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionService : BaseService
    {
        public UpJsonCall<List<JToken>> getProductionSlotsForBuilding;

        public ProductionService(IRemoteServices remoting)
            : base(remoting, "products")
        {
            this.getProductionSlotsForBuilding = new UpJsonCall<List<JToken>>(this, "getProductionSlotsForBuilding");
        }

        public void GetProductionSlotsForBuilding(int buildingInstanceId)
        {
            WebMessage message = this.RemoteServices.CreateMessage();
            getProductionSlotsForBuilding.PrepareMessage(message, buildingInstanceId);
            RemoteServices.QueueMessage(getProductionSlotsForBuilding, message);
        }
    }
}
