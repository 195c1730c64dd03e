namespace GalsaNia.Core.Resources
{
    public enum ResourceState
    {
        /// <summary>
        /// Not loaded (yet, or again after a failed download). The loaders test for either
        /// spelling, so both have the same value.
        /// </summary>
        NotLoaded = 0,
        Unloaded = NotLoaded,
        Loading,
        Loaded
    }
}
