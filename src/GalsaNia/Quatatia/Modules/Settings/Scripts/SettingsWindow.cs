using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    // The settings window the menu opens; its controls come with its prefab.
    public class SettingsWindow : BaseWindow
    {
    }
}
