/*
 * Tests that a manifest's named sections reach the loaders registered under those names, and that
 * a preloaded resource of type manifest is loaded only once both its resource loader and its type
 * handler are registered. When that happens, the nested manifest's sections go back through the
 * same ManifestLoader. MemoryLoader serves resource text from a dictionary keyed by location and
 * runs the type handler to completion inside LoadResource. A second test reads service config
 * values by slash-separated path.
 */
using System.Collections;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Games.ZooMobile;
using Xunit;

namespace Quatatia.Tests
{
    public class ResourceTests
    {
        private class MemoryLoader : IResourceLoader
        {
            /// <summary>
            /// Keys are resource locations (the manifest's url attribute) and values are text that
            /// is encoded to UTF-8 bytes before it is handed to the type handler; the dictionary
            /// indexer throws for a location with no entry.
            /// </summary>
            public readonly Dictionary<string, string> Files = new Dictionary<string, string>();

            public bool Loading { get { return false; } }

            public float Progress { get { return 100f; } }

            public void LoadResource(ResourceDefinition def)
            {
                def.state = ResourceState.Loading;
                var steps = def.typeHandler.Handle(def, System.Text.Encoding.UTF8.GetBytes(Files[def.location]));
                // Drains the handler's enumerator in place, so all handling is done before the
                // state becomes Loaded and before LoadResource returns.
                while (steps.MoveNext()) { }
                def.state = ResourceState.Loaded;
            }
        }

        /// <summary>
        /// Two resources: 'more' is preload='true' with loader 'memory' and type 'manifest', while
        /// 'hero' is not preloaded; the spritesheets section declares one animation spanning frames
        /// 0-3.
        /// </summary>
        private const string Manifest =
            "<manifest>" +
            "<resources>" +
            "<resource name='more' loader='memory' url='more.xml' type='manifest' preload='true'/>" +
            "<resource name='hero' loader='memory' url='sheets/hero' type='sprite'/>" +
            "</resources>" +
            "<spritesheets><spritesheet id='hero'><animations><walk>0-3</walk></animations></spritesheet></spritesheets>" +
            "</manifest>";

        [Fact]
        public void ManifestSectionsReachTheirLoaders()
        {
            var manifests = new ManifestLoader(new XmlGraphSerializerFactory());
            var resources = new ResourceManager();
            var sheets = new SpriteArrayRepository(new MessageBus());
            manifests.AddLoader("resources", resources);
            manifests.AddLoader("spritesheets", sheets);

            manifests.LoadManifest(Manifest);

            var walk = sheets.GetEntry("hero").animations.Single();
            Assert.Equal("walk", walk.Name);
            // The range 0-3 gives an end frame of 3.
            Assert.Equal(3, walk.EndFrame);
            Assert.Equal("sheets/hero", resources.GetResourceDefinition("hero").location);

            // The preloaded manifest resource is loaded once its loader and type handler are added.
            var loader = new MemoryLoader();
            loader.Files["more.xml"] = "<manifest><spritesheets><spritesheet id='extra'/></spritesheets></manifest>";
            resources.AddResourceLoader("memory", loader);
            // The loader alone is not enough: with no 'manifest' type handler yet, the preloaded
            // resource has not been loaded.
            Assert.False(sheets.Contains("extra"));
            resources.AddResourceTypeHandler("manifest", manifests);

            // Adding the handler loads 'more' through MemoryLoader; ManifestLoader, acting as its
            // type handler, passes the nested spritesheets section to the sheets repository.
            Assert.True(sheets.Contains("extra"));
            Assert.Equal(ResourceState.Loaded, resources.GetResourceDefinition("more").state);
            // Resources without preload='true' stay unloaded even after their loader is
            // registered.
            Assert.Equal(ResourceState.NotLoaded, resources.GetResourceDefinition("hero").state);
        }

        [Fact]
        public void ConfigValuesAreReadByPath()
        {
            var config = new ServiceConfig();
            config.LoadConfig("<config><cdn><baseurl>http://cdn.test/</baseurl></cdn><server><url>http://game.test/rpc</url></server></config>");

            Assert.Equal("http://cdn.test/", config.GetValue("cdn/baseurl"));
            Assert.Equal("http://game.test/rpc", config.GetValue(GalsaNia.RemoteServices.ServerUrlKey));
            // A path absent from the config yields null rather than throwing.
            Assert.Null(config.GetValue("debug/console"));
        }
    }
}
