/*
 * Park object data holding the current need as a float.
 */
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface INeedData : IVOParkObject 
    {
        float CurrentNeed { get; set; }

    }
}
