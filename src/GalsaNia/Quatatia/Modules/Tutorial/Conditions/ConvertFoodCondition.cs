/*
 * Counts food conversions: each FoodConvertedMessage adds one to Progress, with no filter on what
 * was converted, and InitParam reads no parameters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Items.Food.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ConvertFoodCondition : TutorialCondition
    {
        public ConvertFoodCondition( int id, IMessageBus bus ) : base( id, bus, 1 ) { }

        public override void InitParam( IGraphSerializer param ) { }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<FoodConvertedMessage>( OnFoodConverted ) );
        }

        protected override void Deinit()
        {
        }

        private void OnFoodConverted( FoodConvertedMessage msg )
        {
            Progress++;
        }
    }
}
