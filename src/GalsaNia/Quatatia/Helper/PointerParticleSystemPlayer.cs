/*
 * Starts the assigned particle system when PlayParticleSystem is called; ObscuringObjects is not
 * read in this class.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
	public class PointerParticleSystemPlayer : MonoBehaviour
	{
		public ParticleSystem ParticleSystemToPlay;
		public GameObject[] ObscuringObjects;
	
		public void PlayParticleSystem() {
			ParticleSystemToPlay.Play();
		}
	}
}
