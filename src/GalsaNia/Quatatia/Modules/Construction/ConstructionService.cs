/*
 * Sends requests to the remote "construction" service. GetTemplates creates a message, lets the
 * getTemplates call prepare it and queues it. The call is typed with GetTemplatesResponse, which
 * holds the plan templates and their resources, the latter read from the "plan_resources" JSON
 * field.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Construction
{
    public class ConstructionService : BaseService
    {
        public UpJsonCall<GetTemplatesResponse> getTemplates;

        public ConstructionService(IRemoteServices remoting) : base(remoting, "construction")
        {
            getTemplates = new UpJsonCall<GetTemplatesResponse>(this, "getTemplates");
        }

        public void GetTemplates()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getTemplates.PrepareMessage(message);
            RemoteServices.QueueMessage(getTemplates, message);
        }
    }

    public class GetTemplatesResponse
    {
        public List<VOConstructionPlan> Plans { get; set; }

        [JsonProperty("plan_resources")]
        public List<VOConstructionPlanResource> Resources { get; set; }
    }
}
