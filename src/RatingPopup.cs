/*
 * Shows a popup that asks the user to rate. ProcessData gets the RatingManager from the service
 * locator and sets the localized labels. OnClose stores "don't show again" when the toggle is
 * checked, and OnOkay calls Rate. Both then close this popup and the manager's current popup.
 * AddButton is emptied, so the buttons configured for the notification are not created.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Core.Utils;

public class RatingPopup : AbstractNotification<RatingNotificationData>
{
	public UIToggle Toggle;
    public UILabel TitleLabel;
    public UILabel TextLabel;
    public UILabel ToggleLabel;
    public UILabel ButtonlLabel;

    /// <summary>
    /// Set in ProcessData, which must run before OnClose or OnOkay is used.
    /// </summary>
    private RatingManager ratingManager;

    public RatingPopup()
        : base()
    { }

    public void OnClose()
    {
		if(Toggle.value)
		{
			ratingManager.DontShowAgain();
		}
		
        Close();
        Manager.CloseCurrentPopup();
    }
    public void OnOkay()
    {
        ratingManager.Rate();
		
        Close();
        Manager.CloseCurrentPopup();
    }

    /// <summary>
    /// Left empty on purpose, so the notification's button list creates nothing in this popup.
    /// </summary>
    protected override void AddButton(GalsaNia.Quatatia.Modules.Notifications.NotificationButton buttonInfo)
    {
    }

    protected override void ProcessData(RatingNotificationData data)
    {
        ratingManager = ServiceLocator.Instance.GetService<RatingManager>();
        
        TitleLabel.text = Loca.Get("label_ratingtitle");
        TextLabel.text = Loca.Get("label_ratingtext");
		ToggleLabel.text = Loca.Get("label_ratingtoggle");
        ButtonlLabel.text = Loca.Get("button_rating");
    }
}
