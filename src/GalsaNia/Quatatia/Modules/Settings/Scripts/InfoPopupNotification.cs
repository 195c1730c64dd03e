/*
 * Popup that fills its four labels with localized texts. On button clicks it opens the terms,
 * imprint or privacy page, whose URLs also come from localization.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class InfoPopupNotification : AbstractNotification<StandardNotificationData>
	{
		public UILabel Title;
	    public UILabel AGBLabel;
	    public UILabel PrivacyLabel;
	    public UILabel ImprintLabel;

		protected override void ProcessData(StandardNotificationData data)
		{
			Title.text = Loca.Get("label_imprint");
		    AGBLabel.text = Loca.Get("label_terms");
		    ImprintLabel.text = Loca.Get("label_imprint");
		    PrivacyLabel.text = Loca.Get("label_privacy");

			// Marks the NGUI labels for rebuild so the new texts are drawn.
			Title.SetDirty();
		    AGBLabel.SetDirty();
		    ImprintLabel.SetDirty();
		    PrivacyLabel.SetDirty();
		}

		public void OnAGBClick()
		{
			// The URL is read from localization on each click, so it follows the current language.
			Application.OpenURL(Loca.Get("url_terms"));
		}

	    public void OnImprintClick()
	    {
	        Application.OpenURL(Loca.Get("url_imprint"));
	    }

	    public void OnPrivacyClick()
	    {
	        Application.OpenURL(Loca.Get("url_privacy"));
	    }
	}
}
