using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    /// <summary>
    /// Forwarded after max food is changed via IFoodManager
    /// </summary>
    /// <param name="sender">Sender.</param>
    public class FoodChangedMessage : MessageBase
    {
        public FoodChangedMessage ( object sender, float newCurrentFoodValue, float newMaxFoodValue ) : base ( sender )
        {
            NewCurrentFoodValue = newCurrentFoodValue;
            NewMaxFoodValue = newMaxFoodValue;
        }

        public float NewCurrentFoodValue { get; private set; }
        public float NewMaxFoodValue { get; private set; }
    }
}
