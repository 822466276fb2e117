/*
 * Wraps the server's "extension" service. It exposes one "getExtensions" JSON call whose
 * completion and error events other code subscribes to.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.WebServices;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Extension
{
    public class ExtensionService : BaseService
    {
        public UpJsonCall<List<VOParkExtension>> getExtensions;

        public ExtensionService(IRemoteServices remoting) : base(remoting, "extension")
        {
            getExtensions = new UpJsonCall<List<VOParkExtension>>(this, "getExtensions");
        }

        /// <summary>
        /// Prepares a new message for the call and queues it; the result arrives only through
        /// getExtensions' events.
        /// </summary>
        public void GetExtensions()
        {
            WebMessage message = RemoteServices.CreateMessage();
			getExtensions.PrepareMessage(message);
            RemoteServices.QueueMessage(getExtensions, message);
        }
    }
}
