using System.Collections;
using System.Collections.Generic;
using System.Text;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Reads manifests: &lt;manifest&gt;&lt;resources&gt;…&lt;/resources&gt;&lt;gameobjects&gt;…&lt;/gameobjects&gt;…&lt;/manifest&gt;,
    /// each section going to the IGraphLoader added under its element name. As the type handler of
    /// "manifest" resources it loads the manifests those resources hold.
    /// </summary>
    public class ManifestLoader : IManifestLoader, IResourceTypeHandler
    {
        private readonly IGraphSerializerFactory _serializerFactory;
        private readonly Dictionary<string, IGraphLoader> _loaders = new Dictionary<string, IGraphLoader>();

        public ManifestLoader(IGraphSerializerFactory serializerFactory)
        {
            _serializerFactory = serializerFactory;
        }

        public void AddLoader(string name, IGraphLoader loader)
        {
            _loaders[name] = loader;
        }

        /// <summary>
        /// Sections are handled in document order; sections without a loader are skipped.
        /// </summary>
        public void LoadManifest(string text)
        {
            var manifest = _serializerFactory.CreateSerializer("manifest", text);
            foreach (var section in manifest.GetChildNodes())
            {
                IGraphLoader loader;
                if (_loaders.TryGetValue(section.Name, out loader))
                {
                    loader.Load(section);
                }
                else
                {
                    Logger.Log("[Manifest]No loader for section " + section.Name, LogLevel.Warning);
                }
            }
        }

        /// <summary>
        /// data is the manifest as a TextAsset or bytes (UTF-8).
        /// </summary>
        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            var asset = data as TextAsset;
            LoadManifest(asset != null ? asset.text : Encoding.UTF8.GetString((byte[])data));
            yield return null;
        }
    }
}
