using GalsaNia.Quatatia.Input.ContextMenu;

namespace GalsaNia.Quatatia.Modules.Employees.WorkingOptions
{
    /// <summary>
    /// Context menu button for one working option; it also shows the option's result factor.
    /// </summary>
    public class WorkingOptionButtonConfig : ContextMenuButtonConfig
    {
        public float ResultFactor;
    }
}
