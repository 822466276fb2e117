/*
 * Empty common base for the actions that windows store through SetWindowAction.
 */
namespace GalsaNia.Quatatia.Modules.Windows
{
	public abstract class BaseWindowAction
	{
	}
}
