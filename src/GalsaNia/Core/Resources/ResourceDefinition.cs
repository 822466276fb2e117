/*
 * Describes one resource, its loader and type, and tracks its loading state.
 */
namespace GalsaNia.Core.Resources
{
    public class ResourceDefinition
    {
        public string name;
        public string type;
        public string loader;
        public string location;
        public bool preload;
        public ResourceState state;
        public IResourceTypeHandler typeHandler;
    }
}
