/*
 * Buys a food refill with premium currency. The price is fixed when the request is built and grows
 * with the gap between current and maximum food. Adding the command sets food to the maximum, and
 * running it publishes a RefillFoodMessage.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Food.Commands
{
    public class BuyFoodRequest : BasePaymentRequest<BuyFoodRequest>
    {
        public const string BUY_OPTION = "refill_food_base";

        IFoodManager _foodManager;

        /// <summary>
        /// The price is computed from the food state at construction; later changes to food do not
        /// alter it.
        /// </summary>
        public BuyFoodRequest ( IFoodManager foodManager, IPaymentManager paymentManager ) : base( CalcPrice( foodManager, paymentManager ), 1u )
        {
            _foodManager = foodManager;
        }

        private static IPrice CalcPrice ( IFoodManager foodManager, IPaymentManager paymentManager )
        {
            // The gap is rounded up first; for example, max 100 and current 37.5 give 63.
            var gapInPercent = Mathf.Ceil ( foodManager.MaxFood - foodManager.CurrentFood );
            var score = Services.Const.Get ( "refill_food_factor" );
            // The gap is divided by the refill factor, multiplied by the base option's amount and
            // rounded up. For example, a gap of 63, a factor of 10 and a base of 5 give 31.5,
            // which becomes 32.
            var amount = ( uint ) Mathf.CeilToInt ( (gapInPercent / score) * (float) paymentManager.GetBuyOption( "refill_food_base" ).Amount );
            return new VOPrice
                {
                    Currency = Currency.Premium,
                    Amount = amount
                };
        }

        protected override void ExecuteCommand ()
        {
            base.ExecuteCommand();
            _messageBus.Publish( new RefillFoodMessage( this ) );
        }

        protected override void OnCommandAdded ()
        {
            base.OnCommandAdded();
            // Fills food to the current maximum as soon as the command is added.
            var foodPerContent = new BuyFoodUpdate { CurrentFood = _foodManager.MaxFood, };
            _foodManager.UpdateFood( foodPerContent );
        }

        public override string CommandName
        {
            get { return "buyRefillFood"; }
        }
    }
}
