/*
 * High-priority service that subscribes to level-ups when initialized. From level 7 upward, it
 * publishes a rating popup on every level-up until a player preference flag is set to 1. Rate and
 * DontShowAgain both set that flag, and Rate also opens an external URL. RatingNotificationData
 * supplies fixed popup settings whose setters ignore their values.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

public class RatingManager : InitializableService
{
	private const string PlayerPrefsKey = "MFZMobile_Rating_hide";

	public RatingManager(IMessageBus messageBus) : base(messageBus)
	{}

	public override InitPriority Priority
	{
		get { return InitPriority.HIGH; }
	}

	private void OnLevelUp(LevelUp obj)
	{
		if (obj.NewLevel.Level >= 7)
		{
			Show();
		}
	}

	protected override void InitializeSelf()
	{
		_bus.Subscribe<LevelUp>(OnLevelUp);
	}

	protected override void DeInitializeSelf()
	{
		
	}

	public void Rate()
	{
		DontShowAgain();
		Application.OpenURL("market://details?id=com.alvario.mfzmobile");
	}

	public void DontShowAgain()
	{
		PlayerPrefs.SetInt(PlayerPrefsKey, 1);
	}

	private void Show()
	{
		// A missing key or any value other than 1 lets the popup show.
		if (!PlayerPrefs.HasKey (PlayerPrefsKey) || PlayerPrefs.GetInt (PlayerPrefsKey) != 1) {
			ServiceLocator.Instance.GetService<IMessageBus> ().Publish (new ShowPopupMessage (this, new NotificationConfig (typeof(RatingPopup), new NotificationButton[] { 
				new NotificationButton (Loca.Get("alert_button_ok"))
			} , new RatingNotificationData ())));
					
		}
	}


}
public class RatingNotificationData : INotificationData
{
	public string Title
	{
		get { return string.Empty; }
		set { }
	}

	public string Content
	{
		get { return string.Empty; }
		set { }
	}

	public GalsaNia.Quatatia.Modules.Notifications.PopupPriority Priority
	{
		get { return GalsaNia.Quatatia.Modules.Notifications.PopupPriority.PRIORITY_USER_INTERACTION; }
		set { }
	}

	public bool ShowInForeignPark
	{
		get { return true; }
		set { }
	}

	public bool ShowWhenWindowOpen
	{
		// Returns false, whereas StandardNotificationData returns true.
		get { return false; }
	}
}
