/*
 * Remote shop service under the "shop" service name. It exposes the getShopItems call, which other
 * code subscribes to for the item list.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Shop
{
    public class ShopService: BaseService
    {
        public readonly UpJsonCall<List<VOShopItem>> getShopItems;

        public ShopService(IRemoteServices remoting)
            : base(remoting, "shop")
        {
            getShopItems = new UpJsonCall<List<VOShopItem>>(this, "getShopItems");
        }

        /// <summary>
        /// Creates a message, lets the call prepare it and queues it. The result comes back through
        /// the getShopItems OnComplete or OnError events, not as a return value.
        /// </summary>
        public void GetShopItems()
        {
            var request = RemoteServices.CreateMessage();
            getShopItems.PrepareMessage(request);
            RemoteServices.QueueMessage(getShopItems, request);
        }
    }
}
