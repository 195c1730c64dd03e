namespace GalsaNia.Core.Resources
{
    public interface IManifestLoader
    {
        /// <summary>
        /// The loader for the manifest sections with that element name.
        /// </summary>
        void AddLoader(string name, IGraphLoader loader);

        /// <summary>
        /// Hands each section of the manifest (XML with root &lt;manifest&gt;) to its loader.
        /// </summary>
        void LoadManifest(string text);
    }
}
