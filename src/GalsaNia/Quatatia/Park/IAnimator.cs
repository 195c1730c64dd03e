/*
 * Plays named animations and holds a facing direction as a Unity Vector3.
 */
using UnityEngine;
namespace GalsaNia.Quatatia.Park
{
    public interface IAnimator
    {
        bool IsPlaying(string animationName);
        /// <summary>
        /// By default the animation loops and starts at frame 0.
        /// </summary>
        void Play(string animationName, bool loop = true, int startFrame = 0);
        Vector3 Direction
        {
            get;
            set;
        }
    }
}
