/*
 * An empty class with no members.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public class NullResult
    {
    }
}
