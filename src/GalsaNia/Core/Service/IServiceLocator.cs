/*
 * Returns the service registered for type T.
 */
namespace GalsaNia.Core.Service
{
    public interface IServiceLocator
    {
        T GetService<T>();
    }
}
