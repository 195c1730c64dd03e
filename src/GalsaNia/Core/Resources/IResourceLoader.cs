namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Fetches a resource's data and hands it to def.typeHandler.
    /// </summary>
    public interface IResourceLoader
    {
        bool Loading { get; }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        float Progress { get; }

        void LoadResource(ResourceDefinition def);
    }
}
