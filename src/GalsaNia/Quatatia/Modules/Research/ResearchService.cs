/*
 * Requests the research catalogue: the constructor creates the getResearches call for the
 * "research" service, and GetResearches prepares and queues a message, with results arriving
 * through that call's events.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Research
{
	public class ResearchService : BaseService
	{
		public UpJsonCall<List<VOResearch>> getResearches;

		public ResearchService(IRemoteServices remoting) : base(remoting, "research")
		{
			getResearches = new UpJsonCall<List<VOResearch>>(this, "getResearches");
		}

		public void GetResearches()
		{
			WebMessage message = RemoteServices.CreateMessage();
			getResearches.PrepareMessage(message);

			RemoteServices.QueueMessage(getResearches, message);
		}
	}
}
