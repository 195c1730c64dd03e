/*
 * Plays sounds by name, optionally with a maximum delay, and accepts a set of Unity AudioSource
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{
    public interface ISoundManager
    {
        void PlaySound(string name);
        void PlaySound(string name, float maxDelay);

        void SetAudioSource(IEnumerable<AudioSource> sources);
    }
}
