using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Gifts
{
    /// <summary>
    /// Wraps the remote "gifts" service. GetGiftsProviders queues a "getGiftsProviders" call, and
    /// its decoded reply, a gift list per provider type, arrives through the GiftsProviders call's
    /// OnComplete event.
    /// </summary>
    public class GiftsService : BaseService, IGiftsService
    {
        public GiftsService(IRemoteServices remoting)
            : base(remoting, "gifts")
        {
            GiftsProviders = new UpJsonCall<Dictionary<string, List<VOGift>>>(this, "getGiftsProviders");
        }

        public UpJsonCall<Dictionary<string, List<VOGift>>> GiftsProviders { get; private set; }

        public void GetGiftsProviders()
        {
            var msg = RemoteServices.CreateMessage();

            GiftsProviders.PrepareMessage(msg);
            RemoteServices.QueueMessage(GiftsProviders, msg);
        }
    }
}
