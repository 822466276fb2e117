using System.Collections;
using System.Text;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace GalsaNia.Quatatia.Resource
{
    public class ManifestLoader : IManifestLoader, IResourceTypeHandler
    {
        // factory to create a manifest specific serializer
        public readonly IGraphSerializerFactory GraphSerializerFactory;

        // ordered collection of file loaders to load all elements from resource
        public readonly LoaderCollection ManifestLoaders;
 
        public ManifestLoader(IGraphSerializerFactory factory)
        {
            GraphSerializerFactory = factory;
            ManifestLoaders = new LoaderCollection();
        }

        /// <summary>
        /// Read resource from xml and process all contained commands.
        /// </summary>
        public void LoadManifest(string data)
        {
            ManifestLoaders.Load(GraphSerializerFactory.CreateSerializer("manifest", data));
        }

        public void AddLoader(string elementName, IGraphLoader loader)
        {
            ManifestLoaders.AddLoader(elementName, loader);
        }

        /// <summary>
        /// Accepts data as a string, a TextAsset or UTF-8 bytes, in that order. Any other type
        /// throws, since the byte cast gives null.
        /// </summary>
        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            var enc = new UTF8Encoding();
            var xml = (data as string) ?? ((data is TextAsset) ? (data as TextAsset).text : enc.GetString(data as byte[]));
            LoadManifest(xml);
            yield return null;
        }
    }
}
