/*
 * Park object data for a baby, with a nullable AdultDate that may hold no value.
 */
using GalsaNia.Quatatia.ValueObjects;
using System;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IBabyData : IVOParkObject
    {
        DateTime? AdultDate { get; set; }
    }
}
