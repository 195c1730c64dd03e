/*
 * Visitor cap levels 1 to 3; default(VisitorCap) is 0, which matches none of them.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public enum VisitorCap
    {
        None = 1,
        Medium = 2,
        High = 3
    }
}
