/*
 * Client for the remote "products" service. ProductManager attaches to getProducts' OnComplete and
 * OnError events before GetProducts queues the request, and the result arrives only through those
 * events.
 */
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
namespace GalsaNia.Quatatia.Modules.Items.Products
{
	public class ProductService: BaseService
	{
		public UpJsonCall<GetProductsResponse> getProducts;

		public ProductService(IRemoteServices remoting) : base(remoting, "products")
		{
			getProducts = new UpJsonCall<GetProductsResponse>(this, "getProducts");
		}

		public void GetProducts()
		{
			var message = RemoteServices.CreateMessage();
			getProducts.PrepareMessage(message);
			RemoteServices.QueueMessage(getProducts, message);
		}
	}
}
