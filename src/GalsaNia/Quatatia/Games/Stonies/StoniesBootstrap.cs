/*
 * Starts the game with StoniesServiceConfig and an inline base manifest that lists one preloaded
 * manifest resource fetched through the 'cdn' loader.
 */
using GalsaNia.Quatatia.Games.ZooMobile;

namespace GalsaNia.Quatatia.Games.Stonies
{
    public class StoniesBootstrap : Bootstrap
    {
        protected override ServiceConfig CreateServiceConfig()
        {
            return new StoniesServiceConfig();
        }

        protected override string GetBaseManifest()
        {
            return
"<manifest><resources><resource name='manifest.xml' loader='cdn' url='stonies_manifests/manifest.xml' type='manifest' preload='true'/></resources></manifest>";
        }
    }
}
