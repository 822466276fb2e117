/*
 * Converts some amount of a user product into food. Running the command removes the products. If
 * an effect message with an effect was supplied, the food gain is deferred until that effect's
 * done callback and the message is published. Otherwise the gain is applied as soon as the command
 * is added. The gain is capped at the maximum food, shown as floating "+ N" text, and followed by
 * a FoodConvertedMessage. Only the product id and amount are sent as transfer data.
 */
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;

namespace GalsaNia.Quatatia.Modules.Items.Food.Commands
{
    public class ConvertProductToFoodCommand : AbstractCommand
    {
        private IUserProduct _product;
        private IFoodManager _foodManager;
        private int _amount = -1;
        private Quatatia.Modules.Effects.Messages.EffectMessage _effectMessage;

        public ConvertProductToFoodCommand ( IUserProduct product, IFoodManager foodManager, int amount, Quatatia.Modules.Effects.Messages.EffectMessage effectMessage = null )
        {
            _amount = amount;
            _product = product;
            _foodManager = foodManager;
            _effectMessage = effectMessage;
        }

        protected override void ExecuteCommand ()
        {
            _productManager.RemoveProduct( _product.ProductTemplate, _amount);
            // When an effect is present, food changes only after the effect reports done, not when
            // the command runs.
            if( _effectMessage != null && _effectMessage.Effect != null)
            {
                _effectMessage.Effect.SetOnDoneCallback( UpdateCurrentFood );
                _messageBus.Publish( _effectMessage );
            }
        }

        protected override void OnCommandAdded ()
        {
            base.OnCommandAdded ();
            // This is the same condition as in ExecuteCommand with the opposite result, so exactly
            // one of the two paths applies the food gain.
            if( _effectMessage == null || _effectMessage.Effect == null)
            {
                UpdateCurrentFood(); 
            }
        }
        void UpdateCurrentFood()
        {
            // The gain is the per-unit food value times the amount; for example, 5 × 4 = 20.
            float currentFood = _product.ProductTemplate.GetExtensionData<VOFoodTemplate>().FoodValue * _amount;
            if (_foodManager.CurrentFood + currentFood > _foodManager.MaxFood)
            {
                // The gain is capped so food does not exceed the maximum. For example, current 90
                // and max 100 turn a gain of 20 into 10.
                currentFood = _foodManager.MaxFood - _foodManager.CurrentFood;
            }
            _foodManager.UpdateFood(new ProductsChanged () { CurrentFood = _foodManager.CurrentFood + currentFood });

            // The displayed number is truncated to an integer, so a gain of 2.7 shows "+ 2".
            var visualEff = new Assets.Quatatia.Modules.Effects.MoveTextVisualEffect(
                                         "+ " + (int)currentFood,
                                         Needs.Scripts.NeedsWidget.FOOD_WIDGET_TRANSFORM.position,
                                         Vector3.zero
                                     );
            _messageBus.Publish( new Effects.Messages.EffectMessage ( this, visualEff ) );
            _messageBus.Publish( new Quatatia.Modules.Items.Food.Messages.FoodConvertedMessage ( this ) );
        }

        protected override void AddTransferData ( Dictionary<string, object> data )
        {
            data.Add ( "product_id", _product.ProductId );
            data.Add ( "amount", _amount );
        }

        public override string CommandName
        {
            get
            {
                return "convertProductToFood";
            }
        }
    }
}
