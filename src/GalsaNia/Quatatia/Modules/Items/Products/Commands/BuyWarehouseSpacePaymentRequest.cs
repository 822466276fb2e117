/*
 * A payment request for warehouse space whose price is supplied by the caller. After the base
 * execution, it reads the game constant for the space granted per purchase, adds that much space
 * through the product manager, and increments the warehouse's SpaceBought counter once for each
 * purchase.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Items.Products.Commands
{
	public class BuyWarehouseSpacePaymentRequest : BasePaymentRequest<BuyWarehouseSpacePaymentRequest>
	{
		public const string BUY_OPTION_WAREHOUSE_SPACE = "warehouse_space_base";
		public const string GAME_CONSTANT_BY_WAREHOUSE_SPACE_SIZE = "buy_warehouse_space_size";
		public const string WAREHOUSE_EXPONENT = "warehouse_price_exponent";

		public BuyWarehouseSpacePaymentRequest (IPrice price) : base (price, 1)
		{
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();
			int addSpace = (int)Const.Get(GAME_CONSTANT_BY_WAREHOUSE_SPACE_SIZE);
			_productManager.IncreaseWarehouseSpace (addSpace);
			_productManager.GetWarehouse().SpaceBought++;
		}

		public override string CommandName {
			get {
				return "buyWarehouseSpace";
			}
		}
	}
}
