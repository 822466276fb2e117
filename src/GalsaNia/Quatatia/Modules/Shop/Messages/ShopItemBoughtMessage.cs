using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Shop.Messages
{
    /// <summary>
    /// Published after a shop item was bought and its rewards were granted.
    /// </summary>
    public class ShopItemBoughtMessage : MessageBase
    {
        public ShopItemBoughtMessage(object sender, IShopItem item) : base(sender)
        {
            Item = item;
        }

        public IShopItem Item { get; private set; }
    }
}
