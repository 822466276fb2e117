/*
 * Mirrors the owned count of one product into Progress. Init reads the count from the product
 * manager. A ProductCountChangedMessage for the product copies its new count, and a
 * ProductsChangedMessage reads the count from the manager again.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class HaveProductCondition : TutorialCondition
    {
        private string _productId;

        public HaveProductCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param )
        {
            if ( param.GetAttribute( "name", string.Empty ) == "product" )
                _productId = param.GetAttribute( "value", string.Empty );
            // The amount replaces _target; int.Parse throws if it is not an integer.
            if ( param.GetAttribute( "name", string.Empty ) == "amount" )
                _target = int.Parse( param.GetAttribute( "value", string.Empty ) );
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<ProductCountChangedMessage>(OnProductChanged));
            Subscribed( _bus.Subscribe<ProductsChangedMessage>( OnProductsChanged ) );
            Progress = ServiceLocator.Instance.GetService<IProductManager>().GetProductCount( _productId );
        }

        protected override void Deinit()
        {
        }

        private void OnProductChanged( ProductCountChangedMessage msg )
        {
            if (msg.ProductId == _productId)
            {
                // Set, not added: with amount 3, holding 2 gives Progress 2, and selling down to 1
                // lowers it to 1.
                Progress = msg.NewCount;
            }
        }

        private void OnProductsChanged(ProductsChangedMessage msg)
        {
            Progress = ServiceLocator.Instance.GetService<IProductManager>().GetProductCount(_productId);
        }
    }
}
