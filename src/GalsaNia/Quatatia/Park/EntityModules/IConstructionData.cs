/*
 * Construction data for a park object: completion and acceleration times as DeltaTime, an
 * acceleration bonus and interval, and read-only flags for being under construction and being
 * allowed to accelerate.
 */
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IConstructionData : IVOParkObject
    {
        DeltaTime CompletionTime { get; set; }

        DeltaTime AccelerationTime { get; set; }

        int AccelerationBonus { get; }

        int AccelerationInterval { get; }

        bool UnderConstruction { get; }

        bool MayAccelerate { get; }
    }
}
