/*
 * Carries the current food value passed to IFoodManager.UpdateFood.
 */
namespace GalsaNia.Quatatia.Modules.Items.Food
{
    public interface IFoodUpdate
    {
        float CurrentFood { get; }
    }
}
