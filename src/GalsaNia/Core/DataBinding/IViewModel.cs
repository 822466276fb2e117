namespace GalsaNia.Core.DataBinding
{
    // Marks a component that holds the data a piece of UI shows; a Binder hands it to click handlers.
    public interface IViewModel
    {
    }
}
