using System.Collections;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Stores a loaded AudioClip in the SoundRepository under the resource's name.
    /// </summary>
    public class SoundResourceTypeHandler : IResourceTypeHandler
    {
        private readonly SoundRepository _soundRepository;

        public SoundResourceTypeHandler(SoundRepository soundRepository)
        {
            _soundRepository = soundRepository;
        }

        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            _soundRepository.AddDefinition(def.name, (AudioClip)data);
            yield return null;
        }
    }
}
