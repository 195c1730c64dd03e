namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Fills a ServiceManager with the registrations of a game.
    /// </summary>
    public interface IServiceLocatorConfig
    {
        void ConfigureServiceLocator(ServiceManager locator);
    }
}
