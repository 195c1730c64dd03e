/*
 * Interface listing tips; it has no access modifier, so it is visible only inside its own
 * assembly.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tips
{
    interface ITipManager
    {
        IEnumerable<ITip> GetTips();
    }
}
