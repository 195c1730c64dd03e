/*
 * Reads one configuration value by its path, such as "server/url".
 */
namespace GalsaNia.Core.Utils
{
    public interface IConfig
    {
        string GetValue(string path);
    }
}
