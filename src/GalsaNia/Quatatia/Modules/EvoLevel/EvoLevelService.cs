/*
 * Wraps the remote evolevels service. The constructor binds a getEvoLevels JSON call; GetEvoLevels
 * builds a message, lets that call prepare it and queues it, and results come back through the
 * call's OnComplete and OnError events.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.EvoLevel
{
    public class EvoLevelService : BaseService
    {
        public UpJsonCall<List<VOEvoLevel>> getEvoLevels;

        public EvoLevelService(IRemoteServices remoting) : base(remoting, "evolevels")
        {
            getEvoLevels = new UpJsonCall<List<VOEvoLevel>>(this, "getEvoLevels");
        }

        public void GetEvoLevels()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getEvoLevels.PrepareMessage(message);
            RemoteServices.QueueMessage(getEvoLevels, message);
        }
    }
}
