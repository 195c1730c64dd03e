/*
 * Popup that shows a news notification. ProcessData stores the data and starts BuildContent, which
 * first sets the background: downloaded from the CDN when a URL is given, otherwise the default
 * texture. It then fills the headline, body, button text and optional card preview. Only Close
 * marks the notification as fetched.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

public class NewsPopup : AbstractNotification<NewsNotificationData>
{
	/// <summary>
	/// Texts are wrapped in NGUI color tags: [000000] sets black and [-] restores the previous
	/// color.
	/// </summary>
	private const string CloseColorTag = "[-]";

	private const string DefaultColorTag = "[000000]";

	private NewsManager manager;

	private NewsNotificationData notificationData;

	private GameEntityPreview preview;

	public GameObject Background;

	public UITexture BackgroundTexture;

	public UILabel BodyText;

	public UILabel ButtonText;

	public GameObject CloseButton;

	public Texture2D DefaultBackground;

	public UILabel HeadlineText;

	public GameObject PreviewGameObject;

	/// <summary>
	/// Buttons from the config are ignored; OnOkay and OnClose both call Close.
	/// </summary>
	public override void AddButtons(IEnumerable<NotificationButton> buttons)
	{
	}

	public override void Close()
	{
		// CloseInstant and OnCloseMessage skip this report; only this path marks the notification
		// as fetched.
		manager.MessageFetched(notificationData.NotificationId);
		base.Close();
	}

	public override void CloseInstant()
	{
		if (_onClose != null)
		{
			_onClose(this);
		}
		Manager.CloseCurrentPopup();
		Background.SetActive(false);
	}

	public void OnClose()
	{
		Close();
	}

	public void OnOkay()
	{
		Close();
	}

	protected override void AddButton(NotificationButton buttonInfo)
	{
	}

	protected override void InternalClose()
	{
		UIPlayAnimation playAnimation = GetComponent<UIPlayAnimation>();
		if (playAnimation != null)
		{
			// With a UIPlayAnimation, the close animation plays backwards and _closing is set;
			// otherwise the popup closes at once.
			_closing = true;
			playAnimation.Play(false);
		}
		else
		{
			Manager.CloseCurrentPopup();
		}
	}

	protected override void OnCloseMessage(CloseCurrentPopupMessage msg)
	{
		Manager.CloseCurrentPopup();
		Background.SetActive(false);
	}

	protected override void ProcessData(NewsNotificationData data)
	{
		preview = PreviewGameObject.GetComponent<GameEntityPreview>();
		manager = ServiceLocator.Instance.GetService<NewsManager>();

		notificationData = data;

		StartCoroutine(BuildContent());
	}

	private IEnumerator BuildContent()
	{
		if (!string.IsNullOrEmpty(notificationData.BackgroundUrl))
		{
			// The texts are set only after the download ends, so they stay unset while the
			// background loads.
			yield return StartCoroutine(LoadBackground());
		}
		else
		{
			BackgroundTexture.mainTexture = DefaultBackground;
			Background.SetActive(true);
		}

		CloseButton.SetActive(notificationData.ShowCloseButton);

		HeadlineText.text = DefaultColorTag + notificationData.Title + CloseColorTag;
		BodyText.text = DefaultColorTag + notificationData.Content + CloseColorTag;
		ButtonText.text = Loca.Get("alert_button_ok");

		if (notificationData.CardId > 0)
		{
			PreviewGameObject.SetActive(true);
			preview.SetData(notificationData.CardId);
		}
		else
		{
			PreviewGameObject.SetActive(false);
		}
	}

	private IEnumerator LoadBackground()
	{
		// BackgroundUrl is relative to the CDN base URL; on a download error the default
		// background is used.
		WWW www = new WWW(Bootstrap.CdnUrl + notificationData.BackgroundUrl);
		
        yield return www;

		BackgroundTexture.mainTexture = (www.error == null) ? www.texture : DefaultBackground;
		Background.SetActive(true);
	}
}
