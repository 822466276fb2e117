/*
 * Component that refreshes its visual state when asked.
 */
namespace GalsaNia.Scripts.Rendering
{
    public interface IVisualStateComponent
    {
        void UpdateVisualState();
    }
}
