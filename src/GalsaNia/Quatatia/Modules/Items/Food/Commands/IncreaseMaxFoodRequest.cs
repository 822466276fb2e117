/*
 * Buys more food capacity with premium currency. The price is the current refill cost, using the
 * same formula as BuyFoodRequest, plus the flat amount of the "foodbar_space_base" buy option.
 * Running the request raises the maximum by the "buy_foodbar_space_size" constant and then fills
 * food to the new maximum.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Food.Commands
{
	public class IncreaseMaxFoodRequest : BasePaymentRequest<IncreaseMaxFoodRequest>
	{
        public const string BUY_OPTION = "foodbar_space_base";

        IFoodManager _foodManager;

        public IncreaseMaxFoodRequest( IFoodManager foodManager, IPaymentManager paymentManager ) : base( CalcPrice( foodManager, paymentManager ), 1u )
        {
            _foodManager = foodManager;
        }

       private static IPrice CalcPrice (IFoodManager foodManager, IPaymentManager paymentManager)
        {
            var gapInPercent = Mathf.Ceil(foodManager.MaxFood - foodManager.CurrentFood);
            var score = Services.Const.Get("refill_food_factor");
            // For example, a refill cost of 32 plus a space option amount of 50 gives 82.
            var amount = (uint) Mathf.CeilToInt((gapInPercent / score) * (float)paymentManager.GetBuyOption("refill_food_base").Amount) + paymentManager.GetBuyOption(BUY_OPTION).Amount;
            return new VOPrice
                {
                    Currency = Currency.Premium,
                    Amount = amount
                };
        }

        protected override void ExecuteCommand ()
        {
            base.ExecuteCommand();
            var value = (int) Services.Const.Get ("buy_foodbar_space_size");
            _foodManager.IncreaseMaxFood( value );
            // Runs after IncreaseMaxFood, so MaxFood here is already the raised value.
            _foodManager.UpdateFood( new BuyFoodUpdate () { CurrentFood = _foodManager.MaxFood } );
        }

        public override string CommandName
        {
            get { return "buyIncreaseMaxFood"; }
        }
	}
}
