/*
 * Counts units of one product gained after activation. InitParam reads a product id and an
 * optional amount that replaces _target. Each ProductCountChangedMessage for that product adds the
 * increase to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class CollectProductCondition : TutorialCondition
    {
        private string _productId;

        public CollectProductCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam(IGraphSerializer param)
        {
            // Each call handles one name/value pair, so product and amount come from separate
            // calls; int.Parse throws if the amount value is not an integer.
            if (param.GetAttribute("name", string.Empty) == "product")
                _productId = param.GetAttribute("value", string.Empty);
            if (param.GetAttribute("name", string.Empty) == "amount")
                _target = int.Parse(param.GetAttribute("value", string.Empty));
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<ProductCountChangedMessage>(OnProductChanged));
        }

        protected override void Deinit()
        {
        }

        private void OnProductChanged(ProductCountChangedMessage msg)
        {
            // Only increases count: a change from 2 to 5 adds 3, while a change from 5 to 2 adds
            // nothing, so spending never lowers progress.
            if (msg.ProductId == _productId && msg.NewCount > msg.OldCount)
            {
                Progress += msg.NewCount - msg.OldCount;
            }
        }
    }
}
