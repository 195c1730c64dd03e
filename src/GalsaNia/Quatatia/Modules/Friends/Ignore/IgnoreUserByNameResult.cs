/*
 * Success flag and reason text returned by an ignore-by-name request.
 */
namespace GalsaNia.Quatatia.Modules.Friends.Ignore
{
    public class IgnoreUserByNameResult
    {
        public bool success { get; set; }
        public string reason { get; set; }
    }
}
