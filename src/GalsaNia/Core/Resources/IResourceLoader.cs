namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Starts loading the resource a definition describes.
    /// </summary>
    public interface IResourceLoader
    {
        void LoadResource(ResourceDefinition def);
    }
}
