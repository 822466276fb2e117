namespace GalsaNia.Quatatia.Modules.Windows
{
	// Marks a window that takes a window action; the navigator hands it the action of a Navigate.
	public interface IWindowActionProvider
	{
	}
}
