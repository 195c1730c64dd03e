using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Records the resources of the manifests' "resources" sections and loads them through the
    /// loader named in their definition, the loaded data going to the handler of their type.
    /// A resource asked for before its loader or handler is added is loaded once both are there.
    /// </summary>
    public class ResourceManager : IResourceManager, IGraphLoader
    {
        private readonly Dictionary<string, ResourceDefinition> _definitions = new Dictionary<string, ResourceDefinition>();
        private readonly Dictionary<string, IResourceLoader> _loaders = new Dictionary<string, IResourceLoader>();
        private readonly Dictionary<string, IResourceTypeHandler> _handlers = new Dictionary<string, IResourceTypeHandler>();
        private readonly List<ResourceDefinition> _waiting = new List<ResourceDefinition>();

        public void AddResourceLoader(string name, IResourceLoader loader)
        {
            _loaders[name] = loader;
            LoadWaiting();
        }

        public void AddResourceTypeHandler(string type, IResourceTypeHandler handler)
        {
            _handlers[type] = handler;
            LoadWaiting();
        }

        public ResourceDefinition GetResourceDefinition(string name)
        {
            ResourceDefinition def;
            _definitions.TryGetValue(name, out def);
            return def;
        }

        public void LoadResource(string name)
        {
            var def = GetResourceDefinition(name);
            if (def == null)
            {
                Logger.Log("[Resources]Unknown resource " + name, LogLevel.Warning);
                return;
            }
            Load(def);
        }

        /// <summary>
        /// Reads the &lt;resource&gt; children of a "resources" section and loads those with preload="true".
        /// A resource already known by name keeps its definition.
        /// </summary>
        public void Load(IGraphSerializer element)
        {
            foreach (var node in element.GetChildNodes("resource"))
            {
                var def = new ResourceDefinition
                {
                    name = node.GetAttribute("name", string.Empty),
                    loader = node.GetAttribute("loader", string.Empty),
                    location = node.GetAttribute("url", string.Empty),
                    type = node.GetAttribute("type", string.Empty),
                    preload = node.GetAttribute("preload", "false") == "true",
                    isAssetBundle = node.GetAttribute("assetBundle", "false") == "true",
                    lowMem = node.GetAttribute("lowMem", "false") == "true"
                };
                if (_definitions.ContainsKey(def.name))
                {
                    continue;
                }
                _definitions.Add(def.name, def);
                if (def.preload)
                {
                    Load(def);
                }
            }
        }

        private void Load(ResourceDefinition def)
        {
            IResourceLoader loader;
            IResourceTypeHandler handler;
            if (!_loaders.TryGetValue(def.loader, out loader) || !_handlers.TryGetValue(def.type, out handler))
            {
                if (!_waiting.Contains(def))
                {
                    _waiting.Add(def);
                }
                return;
            }
            def.typeHandler = handler;
            loader.LoadResource(def);
        }

        private void LoadWaiting()
        {
            foreach (var def in _waiting.ToList())
            {
                if (_loaders.ContainsKey(def.loader) && _handlers.ContainsKey(def.type))
                {
                    _waiting.Remove(def);
                    Load(def);
                }
            }
        }
    }
}
