/*
 * Reads a manifest and registers loaders for named elements.
 */
namespace GalsaNia.Core.Resources
{
    public interface IManifestLoader : IResourceTypeHandler
    {
        void LoadManifest(string data);

        void AddLoader(string elementName, IGraphLoader loader);
    }
}
