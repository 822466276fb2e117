/*
 * Carries the new current food value for IFoodManager.UpdateFood.
 */
namespace GalsaNia.Quatatia.Modules.Items.Food.Commands
{
    class BuyFoodUpdate : IFoodUpdate
    {
        public BuyFoodUpdate()
        { }

        public float CurrentFood
        {
            get;
            set;
        }
    }
}
