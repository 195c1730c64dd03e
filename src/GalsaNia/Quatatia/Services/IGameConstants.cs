/*
 * Looks up a numeric game constant by string key and returns it as a float.
 */
namespace GalsaNia.Quatatia.Services
{
    public interface IGameConstants
    {
        float GetNumber(string key);
    }
}
