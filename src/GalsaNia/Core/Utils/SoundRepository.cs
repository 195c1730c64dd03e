using GalsaNia.Core.Resources;
using UnityEngine;

namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// The loaded sounds by name; SoundResourceTypeHandler fills it and SoundManager plays from it.
    /// </summary>
    public class SoundRepository : Definitions<string, AudioClip>
    {
    }
}
