/*
 * Turns backend notifications of types 181 and 182 into NewsPopup configurations. When a news
 * popup is closed, it reports the notification as fetched. The handlers are registered in the
 * constructor, so news is handled as soon as the service exists, and InitializeSelf does nothing.
 */
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Services;
using UnityEngine;

public class NewsManager : InitializableService
{
	private readonly IBackendNotificationManager notificationManager;

	public NewsManager(IMessageBus messageBus)
		: base(messageBus)
	{
		notificationManager = ServiceLocator.Instance.GetService<IBackendNotificationManager>();

		// Both types share one handler; the type only decides ShowCloseButton below.
		notificationManager.AddNotificationHandler(181, HandleNews);
		notificationManager.AddNotificationHandler(182, HandleNews);
	}

	public override InitPriority Priority
	{
		get { return InitPriority.Medium; }
	}

	/// <summary>
	/// Called by NewsPopup.Close to mark the notification with this id as fetched.
	/// </summary>
	public void MessageFetched(int id)
	{
		notificationManager.SetNotificationFetched(id);
	}

	protected override void DeInitializeSelf()
	{
	}

	protected override void InitializeSelf()
	{
	}

	private NotificationConfig HandleNews(VOBackendNotification notification)
	{
		int cardId;
		// If card_id is not an integer, TryParse leaves cardId at 0, which makes NewsPopup hide
		// its card preview.
		int.TryParse(notification.Params["card_id"].ToString(), out cardId);

		// The single button has a localized close label and a null callback. Only type 181 shows
		// the close button, and the popup may appear in a foreign park.
		NotificationConfig config = new NotificationConfig(typeof (NewsPopup),
		                                                   new[]
		                                                   {
			                                                   new NotificationButton(
				                                                   Loca.Get(
				                                                            "popup_friend_cardselect_button_close"),
				                                                   null)
		                                                   },
		                                                   new NewsNotificationData
		                                                   {
			                                                   Title = notification.Params["title"].ToString(),
			                                                   Content = notification.Params["body"].ToString(),
			                                                   BackgroundUrl = notification.Params["background"].ToString(),
			                                                   ShowInForeignPark = true,
			                                                   Priority = PopupPriority.PRIORITY_EXTERNAL,
			                                                   ShowCloseButton = notification.Type == 181,
			                                                   NotificationId = notification.Id,
			                                                   CardId = cardId
		                                                   }
			);

		return config;
	}
}
