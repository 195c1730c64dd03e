/*
 * Runs the base service setup, then registers StoniesParkManager as the singleton for
 * IParkManager.
 */
using GalsaNia.Core;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Games.ZooMobile;


namespace GalsaNia.Quatatia.Games.Stonies
{
    public class StoniesServiceConfig : ServiceConfig
    {
        public override void ConfigureServiceLocator(ServiceManager locator)
        {
            base.ConfigureServiceLocator(locator);

            locator.RegisterSingleton<Park.IParkManager, GalsaNia.Quatatia.Games.Stonies.StoniesParkManager>();
        }
	}
}
