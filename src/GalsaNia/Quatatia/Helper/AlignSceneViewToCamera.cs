/*
 * Holds two cameras and three key bindings set in the Inspector, with no methods of its own.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
	public class AlignSceneViewToCamera : MonoBehaviour
	{
		
		public Camera GameCamera;
		public Camera UICamera;
		public KeyCode GameKey;
		public KeyCode UIKey;
		public KeyCode JobProviderKey;
	}
}
