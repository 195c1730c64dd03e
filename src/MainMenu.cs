/*
 * Menu view model driven by bus messages: XP and level messages update the optional level bar, and
 * park switches show the menu only when the message's IsOwn is true. Services are fetched once in
 * Awake from the service locator, and the three subscriptions made there are disposed in
 * OnDestroy. It also opens a level-up preview through the reward manager and publishes a request
 * for an info popup.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.User.Scripts;

public class MainMenu : ViewModelBehavior 
{
	public LevelBar LevelBar;

	private IMessageBus _eventBus;
	private int _selectedCardViewModelIdx;
	private IRewardManager _rewardManager;
	private MessageSubscriptionToken[] _subscriptions;
    
	void Awake()
	{
		var serviceLocator = ServiceLocator.Instance;
		_rewardManager = serviceLocator.GetService<IRewardManager> ();
		_eventBus = serviceLocator.GetService<IMessageBus>();
		// Tokens are kept so OnDestroy can dispose each subscription made here.
		_subscriptions = new[] {
			_eventBus.Subscribe<XpChanged>(OnXpChanged),
			_eventBus.Subscribe<LevelUp> (OnLevelUp),
			_eventBus.Subscribe<ParkSwitchedMessage> (OnParkSwitched)
		};
	}

	void OnDestroy()
	{
		foreach (var subscription in _subscriptions)
			subscription.Dispose();
	}

	private void OnParkSwitched(ParkSwitchedMessage obj)
	{
		// Hides the whole GameObject when IsOwn is false; the subscriptions stay in place while
		// hidden, since they are only disposed in OnDestroy.
		gameObject.SetActive (obj.IsOwn);
	}

	void OnXpChanged(XpChanged message)
	{
		// LevelBar is optional; without one the message is ignored.
		if(LevelBar != null)
			LevelBar.UpdateLevel(message.LevelInfo);
	}

	void OnLevelUp(LevelUp message)
	{
        if(LevelBar != null)
            LevelBar.UpdateLevel(message.NewLevel);
	}

	public void OnLevelBarClicked()
    {
        IRewardManager manager = _rewardManager;
        manager.ShowLevelUpPreview();
    }

	public void CountUp()
	{
		_selectedCardViewModelIdx++;
	}

	public void OnInfoClicked()
	{
		var type = typeof(InfoPopupNotification);

		// Builds an imprint info popup with no buttons that may also appear in a foreign park.
		NotificationConfig notificationConfig = new NotificationConfig(type, new NotificationButton[]{}, new StandardNotificationData
       	{
       		Title = Loca.Get("page/link/imprint"),
       		ShowInForeignPark = true
        });

		// The popup is requested through the bus with this menu as sender rather than shown
		// directly.
		_eventBus.Publish(new ShowPopupMessage(this, notificationConfig));
	}
}
