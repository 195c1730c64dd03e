/*
 * Plays the attached particle system on Start and schedules its GameObject for destruction after
 * the system's duration, so spawned effects remove themselves.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    [RequireComponent(typeof (ParticleSystem))]
    public class ParticleSystemAutoDestroy : MonoBehaviour
    {
        public Vector3 ParticlePosition { get; set; }

        // Use this for initialization
        private void Start()
        {
            Destroy(gameObject, particleSystem.duration);
            particleSystem.Play();
        }
    }
}
