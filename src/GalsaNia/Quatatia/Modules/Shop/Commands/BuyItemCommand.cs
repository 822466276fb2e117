using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Shop.Commands
{
    /// <summary>
    /// Buys one shop item for its price; the item's rewards are granted and shown, and the shop
    /// is told that the item was bought.
    /// </summary>
    public class BuyItemCommand : BasePaymentRequest<BuyItemCommand>
    {
        private readonly IShopItem _item;

        public BuyItemCommand(IShopItem item) : base(item.Price, 1)
        {
            _item = item;
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            if (_item.Rewards != null && _item.Rewards.Any())
            {
                var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
                rewardManager.GrantRewards(_item.Rewards);
                rewardManager.ShowRewards(_item.Rewards);
            }
            _messageBus.Publish(new ShopItemBoughtMessage(this, _item));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("item_id", _item.Id);
        }

        public override string CommandName
        {
            get { return "buyItem"; }
        }
    }
}
