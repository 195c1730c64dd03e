namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// One resource entry of a manifest:
    /// &lt;resource name="…" loader="…" url="…" type="…" preload="true|false" assetBundle="true|false" lowMem="true|false"/&gt;.
    /// </summary>
    public class ResourceDefinition
    {
        public string name;
        /// <summary>
        /// The name of the IResourceLoader that fetches it.
        /// </summary>
        public string loader;
        /// <summary>
        /// Where the loader finds it (the url attribute).
        /// </summary>
        public string location;
        /// <summary>
        /// The name of the IResourceTypeHandler that takes the loaded data.
        /// </summary>
        public string type;
        public bool preload;
        public bool isAssetBundle;
        /// <summary>
        /// Loaded even when the memory budget of the animation atlases is used up.
        /// </summary>
        public bool lowMem;
        public ResourceState state;
        public IResourceTypeHandler typeHandler;
    }
}
