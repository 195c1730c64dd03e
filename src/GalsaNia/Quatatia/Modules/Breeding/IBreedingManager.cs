/*
 * Lists the breeding slots as VOBreedingSlot values.
 */
namespace GalsaNia.Quatatia.Modules.Breeding
{
    using System.Collections.Generic;

    public interface IBreedingManager
    {
        IEnumerable<VOBreedingSlot> GetBreedingSlots();
    }
}
