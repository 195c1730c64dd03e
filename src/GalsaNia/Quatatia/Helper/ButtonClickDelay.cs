/*
 * On each click, disables the button's collider and re-enables it after Delay seconds, so further
 * clicks go unregistered in between.
 */
using UnityEngine;
using System.Collections;

namespace GalsaNia.Quatatia.Helper
{

	public class ButtonClickDelay : MonoBehaviour
	{

		public UIButton Button;

		public float Delay = 0.250f;


		void Start()
		{
			// Replaces any Inspector-assigned Button with the UIButton on this GameObject.
			this.Button = this.GetComponent<UIButton>();
			this.Button.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnClick)));
		}


		void OnClick()
		{
			this.Button.collider.enabled = false;
			this.StartCoroutine(DelayEnable(Delay));
		}

		private IEnumerator DelayEnable(float delay)
		{
			yield return new WaitForSeconds(delay);
			this.Button.collider.enabled = true;
		}
	}
}
