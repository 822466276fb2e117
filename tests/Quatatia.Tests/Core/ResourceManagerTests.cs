/*
 * Follows a manifest string through ManifestLoader into ResourceManager. ResourceManager hands
 * each resource to the loader registered under its loader name and, once the data is complete, to
 * the type handler registered under its type. Preloads are requested while the manifest loads; the
 * rest wait until CavePartsRepository asks for a theme. PendingLoader holds the requests so the
 * test decides when each one finishes, and the bus shows which sprite names TexturesTypeHandler
 * announced.
 */
using System.Collections.Generic;
using Assets.Scripts.TypeHandlers;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Resource;
using Quatatia.Modules.CavePaintings;
using Quatatia.Modules.CavePaintings.Paintings;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Core
{
    // The manifest path of the start: ManifestLoader -> ResourceManager -> loader -> type handler.
    public class ResourceManagerTests
    {
        // Holds each request until the test hands over its data, as a download would.
        private class PendingLoader : IResourceLoader
        {
            /// <summary>
            /// Every definition ResourceManager asked for, in request order.
            /// </summary>
            public readonly List<ResourceDefinition> Requests = new List<ResourceDefinition>();
            public void LoadResource(ResourceDefinition def) { Requests.Add(def); }

            public void Complete(ResourceDefinition def, object data)
            {
                // Handle returns an enumerator; stepping it to the end runs the whole handling at
                // once, without a frame loop.
                var handling = def.typeHandler.Handle(def, data);
                while (handling.MoveNext()) { }
                // The state is set only after handling, so IsPreloadDone turns true only once the
                // data has been handed over.
                def.state = ResourceState.Loaded;
            }
        }

        /// <summary>
        /// Two preloads and one on-demand resource; broken names a type with no handler, so only
        /// intro reaches the loader at start.
        /// </summary>
        private const string Manifest =
            "<manifest><resources>" +
            "<resource name=\"intro\" type=\"textures\" loader=\"cdn\" location=\"intro.png\" preload=\"true\"/>" +
            "<resource name=\"caveparts_farm\" type=\"textures\" loader=\"cdn\" location=\"farm.png\"/>" +
            "<resource name=\"broken\" type=\"nosuchtype\" loader=\"cdn\" location=\"x\" preload=\"true\"/>" +
            "</resources></manifest>";

        [Fact]
        public void ManifestResourcesReachTheirLoaderAndTypeHandler()
        {
            var bus = new MessageBus();
            var resources = new ResourceManager();
            var caveParts = new CavePartsRepository(bus, resources);
            var loader = new PendingLoader();
            var announced = new List<string>();
            bus.Subscribe<ResourceMessage>(m => announced.Add(m.SpriteName));
            resources.AddResourceLoader("cdn", loader);
            resources.AddResourceTypeHandler("textures", new TexturesTypeHandler(caveParts));
            var manifest = new ManifestLoader(new XmlGraphSerializerFactory());
            manifest.AddLoader("resources", resources);

            manifest.LoadManifest(Manifest);

            // Only the preload resource with a known type is requested; the other preload failed.
            Assert.Single(loader.Requests);
            Assert.Equal("intro", loader.Requests[0].name);
            Assert.False(resources.IsPreloadDone);

            // The texture's own name, not the resource name, is what the repository stores and
            // what the message carries.
            loader.Complete(loader.Requests[0], new Texture2D(2, 2) { name = "intro_bg" });
            Assert.True(resources.IsPreloadDone);
            Assert.True(caveParts.Contains("intro_bg"));
            Assert.Equal(new[] { "intro_bg" }, announced);

            // A theme is fetched on demand, once.
            caveParts.LoadTheme(PaintingThemes.Farm);
            // The second call for the same theme must not request farm.png again.
            caveParts.LoadTheme(PaintingThemes.Farm);
            Assert.Equal(2, loader.Requests.Count);
            Assert.Equal("farm.png", loader.Requests[1].location);
        }
    }
}
