/*
 * Holds the process-wide service locator, which callers must assign before use.
 */
namespace GalsaNia.Core.Service
{
    public static class ServiceLocator
    {
        public static IServiceLocator Instance { get; set; }
    }
}
