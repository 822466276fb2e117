/*
 * Tracks current and maximum food, applies food updates, raises or lowers the maximum, and exposes
 * an unlock manager.
 */
using GalsaNia.Quatatia.Modules.Unlocking;
namespace GalsaNia.Quatatia.Modules.Items.Food
{
    public interface IFoodManager
    {
        float CurrentFood { get; }
        float MaxFood { get; }
        void UpdateFood(IFoodUpdate update);
        void IncreaseMaxFood(int amount);
        void DecreaseMaxFood(int amount);
        IUnlockManager GetUnlockManager();
    }
}
