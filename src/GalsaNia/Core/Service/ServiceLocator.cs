namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Global access point to the container that Bootstrap builds (it assigns its ServiceManager here).
    /// </summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Instance { get; set; }
    }
}
