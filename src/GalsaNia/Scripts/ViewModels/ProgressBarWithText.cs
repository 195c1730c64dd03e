/*
 * Write-only bindings that push a progress value to a bar and a text to a label, hiding the
 * foreground while progress is zero or below.
 */
using UnityEngine;

namespace GalsaNia.Scripts.ViewModels
{
	public class ProgressBarWithText : MonoBehaviour
	{
		#region References
		public UIProgressBar Bar;
		public UILabel       ProgressText;
		public GameObject    Foreground;
		#endregion

		public float Progress
		{
			set
			{
				Bar.value = value;
				Foreground.SetActive (value > 0f);
			}
		}

		public string ProgressLabel
		{
			set { ProgressText.text = value; }
		}
	}
}
