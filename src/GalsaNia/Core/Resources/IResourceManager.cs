namespace GalsaNia.Core.Resources
{
    public interface IResourceManager
    {
        void AddResourceLoader(string name, IResourceLoader loader);

        void AddResourceTypeHandler(string type, IResourceTypeHandler handler);

        /// <summary>
        /// The definition recorded from the manifests, or null.
        /// </summary>
        ResourceDefinition GetResourceDefinition(string name);

        void LoadResource(string name);
    }
}
