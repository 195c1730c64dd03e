/*
 * Saves a numbered PNG screenshot whenever the configured key goes down, or when the context menu
 * entry is chosen, and advances Counter after each capture so the next file gets a new number.
 */
using System.Diagnostics.CodeAnalysis;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace EvsaFen.Quatatia.Helper
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]

	class ScreenShot : MonoBehaviour
	{
	    public int Counter;
        public string Path = "D:/Screenshots/";
        public string Prefix = "Screenshot_";
        public string Suffix = ".png";
        public string Key = "space";
		
        [ContextMenu("Capture")]
        void Capture()
        {
        	Logger.Log("Saving " + Prefix + Counter + Suffix);
            // The file name is Path + Prefix + Counter + Suffix, e.g. Screenshot_0.png in the
            // default folder.
            Application.CaptureScreenshot(Path + Prefix + Counter + Suffix);
            Counter++;
        }

        public void Update()
        {
			if (Input.GetKeyDown(Key))
			{
				Capture();
			}
        }
	}
}
