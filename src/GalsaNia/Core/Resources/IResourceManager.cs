/*
 * Declares the resource manager, which reads definitions from a graph and loads them through named
 * loaders and type handlers.
 */
namespace GalsaNia.Core.Resources
{
    public interface IResourceManager : IGraphLoader
    {
        bool IsPreloadDone { get; }

        void AddResourceLoader(string name, IResourceLoader loader);

        void AddResourceTypeHandler(string type, IResourceTypeHandler handler);

        void LoadResource(string name);
    }
}
