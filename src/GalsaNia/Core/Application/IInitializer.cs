/*
 * Registration of services and the call that initializes them all.
 */
namespace GalsaNia.Core.Application
{
    public interface IInitializer
    {
        void RegisterInitializable(IInitializable initializable);

        void InitializeAll();
    }
}
