/*
 * Handles rewards in one place. It registers a builder for backend level-up notifications and
 * grants the rewards that arrive with LevelUp or RewardsReceivedMessage on the bus. It also
 * fetches, caches and publishes the rewards unlocked at the next level. The fetch is asynchronous:
 * GetLevelUnlockRewards either publishes the cached response again or calls the user service. The
 * service's completion callback stores the response, swaps its cards for the card manager's
 * instances, and publishes it. If ShowLevelUpPreview was requested, that publish also opens the
 * preview popup.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class RewardManager : IRewardManager
    {
        /// <summary>
        /// Backend notification type id that this manager handles as a level-up.
        /// </summary>
        public const int EN_NOTIFICATION_TYPE_LEVELUP = 131;

        /// <summary>
        /// The response is cached and stays valid only while its OldLevel equals the user's current
        /// level.
        /// </summary>
        private ILevelUnlockRewards _levelUnlockRewards;
        /// <summary>
        /// One-shot request for the preview popup. PublishLevelUnlockRewards uses it up. If the
        /// service call fails, onError only logs, and the flag stays set until the next successful
        /// publish.
        /// </summary>
        private bool _showLevelUpPreview;

        private UserService _userService;
        private IMessageBus _messageBus;
        private ICardManager _cardManager;
        private IUserLevelProvider _userLevel;
        private ISettingsManager _settings;
        private IBoosterManager _booster;

        public RewardManager(UserService userService,
            IMessageBus messageBus,
            ICardManager cardManager,
            IUserLevelProvider userLevel,
            IBackendNotificationManager notifications,
            ISettingsManager settings,
            IBoosterManager booster)
        {
            _messageBus = messageBus;
            _cardManager = cardManager;
            _userLevel = userLevel;
            _userService = userService;
            _settings = settings;
            _booster = booster;

            // The notification manager is used only to register the level-up builder and is not
            // kept.
            notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_LEVELUP, new BackendNotificationHandler(buildLevelUpNotification));

            _userService.getLevelUnlockRewards.OnComplete += getLevelUnlockRewards_OnComplete;
            _userService.getLevelUnlockRewards.OnError += onError;
            _messageBus.Subscribe<LevelUp>(OnLevelUp);
            _messageBus.Subscribe<RewardsReceivedMessage>(OnRewardsReceived);
        }

        public void GetLevelUnlockRewards()
        {
            // After the user levels up, the cached OldLevel no longer matches, so the rewards are
            // fetched again.
            if (_levelUnlockRewards != null && _levelUnlockRewards.OldLevel == _userLevel.Level.Level)
            {
                PublishLevelUnlockRewards();
                //use cached for current level...
                return;
            }
            _userService.GetLevelUnlockRewards();
        }

        public void ShowLevelUpPreview()
        {
            _showLevelUpPreview = true;
            GetLevelUnlockRewards();
        }

        /// <summary>
        /// Every listener gets the change message first. The flag is cleared before the popup
        /// message is published.
        /// </summary>
        private void PublishLevelUnlockRewards()
        {
            _messageBus.Publish(new LevelUnlockRewardsChanged(this, _levelUnlockRewards));
            if (_showLevelUpPreview)
            {
                _showLevelUpPreview = false;
                // The preview data sets only Title, PreviewRewards and LevelInfo. Content and
                // Priority keep their defaults.
                _messageBus.Publish(new ShowPopupMessage(
                    this,
                    typeof(LevelUpPreviewNotification),
                    new NotificationButton[]
                    {
                        new NotificationButton(Loca.Get("close_button"), null),
                    },
                    new LevelUpPreviewNotificationData
                    {
                        Title = Loca.Get("level_up_preview_headline"),
                        PreviewRewards = _levelUnlockRewards,
                        LevelInfo = _userLevel.Level
                    }));
            }
        }

        /// <summary>
        /// Each reward goes to the first branch that matches. Card rewards are matched by class,
        /// and the others by Type. Rewards of any other type change nothing here. StoredMoney
        /// rewards must be IntReward and UserTask rewards must be UserTaskReward, or the cast
        /// throws.
        /// </summary>
        private void GrantRewards(IEnumerable<VOReward> rewards)
        {
            foreach (VOReward reward in rewards)
            {
                if (reward is CardReward)
                {
                    CardReward cr = (CardReward)reward;
                    Logger.Log("[User]Grant Card Reward: " + cr.Value.ToString());
                    // Each card reward adds a single copy of its card.
                    _cardManager.AddCard(cr.Value, 1);
                }
                else if (reward.Type == RewardType.Booster)
                {
                    // For a booster reward this only calls GetBoosterCount. Nothing here uses a
                    // result from that call.
                    _booster.GetBoosterCount();
                }
                else if (reward.Type == RewardType.StoredMoney)
                {
                    _messageBus.Publish(new ParkMoneyAddedMessage(this, ((IntReward)reward).Value));
                }
                else if (reward.Type == RewardType.UserTask)
                {
                    UserTaskReward mr = (UserTaskReward)reward;
                    _messageBus.Publish(new UserTaskGeneratedMessage(this, mr.Value));
                }
            }
            // The balance is refreshed once after the loop, even when the list is empty. The
            // payment manager is looked up through the service locator.
            ServiceLocator.Instance.GetService<IPaymentManager>().RefreshBalance();
        }

        #region Service callbacks
        private void onError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log(error);
        }

        private void OnLevelUp(LevelUp levelUp)
        {
            GrantRewards(levelUp.Rewards);
        }

        private void OnRewardsReceived(RewardsReceivedMessage rewardsReceived)
        {
            GrantRewards(rewardsReceived.Rewards);
        }

        /// <summary>
        /// The response object itself becomes the cache, and its Cards list is replaced in place by
        /// the card manager's VOCard for each Id.
        /// </summary>
        private void getLevelUnlockRewards_OnComplete(GetLevelUnlockRewardsResponse response)
        {
            _levelUnlockRewards = response;
            List<VOCard> cards = new List<VOCard>();
            foreach (ICard comp in _levelUnlockRewards.Cards)
            {
                cards.Add((VOCard)_cardManager.GetCard(comp.Id));
            }
            _levelUnlockRewards.Cards = cards;
            PublishLevelUnlockRewards();
        }

        #endregion

        private NotificationConfig buildLevelUpNotification(VOBackendNotification notification)
        {
            // The notification's "result" parameter is serialized back into compact JSON, then
            // deserialized into LevelUpInfo through the remote services' converter.
            LevelUpInfo info = GalsaNia.Core.WebServices.RemoteServices.Converter.DeserializeObject<LevelUpInfo>(notification.Params["result"].ToString(Formatting.None));

            List<VOCard> cards = new List<VOCard>();
            // As with the unlock rewards, the cards are swapped for the card manager's VOCard
            // instances, looked up by Id.
            foreach (ICard comp in info.Cards)
            {
                cards.Add((VOCard)_cardManager.GetCard(comp.Id));
            }
            info.Cards = cards;

            // Every level-up popup built here has the level-up priority and asks for fireworks.
            return new NotificationConfig(
                typeof(LevelUpNotification),
                new NotificationButton[]
                {
                    new NotificationButton("OK", null),
                },
                new LevelUpNotificationData
                {
                    LevelRewards = info,
                    Id = notification.Id,
                    Priority = PopupPriority.PRIORITY_LEVELUP,
                    ShowFireworks = true
                });
        }
    }
}
