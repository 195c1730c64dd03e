/*
 * Lets an object read its settings from an IConfig, as RemoteServices does.
 */
namespace GalsaNia.Core.Utils
{
    public interface IConfigurable
    {
        void Configure(IConfig config);
    }
}
