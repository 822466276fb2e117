/*
 * Adds registrations to the given service manager.
 */
namespace GalsaNia.Core.Service
{
    public interface IServiceLocatorConfig
    {
        void ConfigureServiceLocator(ServiceManager locator);
    }
}
