/*
 * Reports the product manager's current count for one product id as task progress, with a start
 * count fixed at 0.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
    using GalsaNia.Quatatia.Modules.Tasks;

    public class HaveProductProgress : ITaskProgress
    {

        private IProductManager _productManager;

        private string _productId;

        public HaveProductProgress(IProductManager productManager, string productId)
        {
            _productManager = productManager;
            _productId = productId;
        }

        public float CalcProgress()
        {
            return _productManager.GetProductCount(_productId);
        }

        public float CalcStartCount()
        {
            return 0;
        }
    }
}
