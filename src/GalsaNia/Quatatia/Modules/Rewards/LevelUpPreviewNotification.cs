/*
 * Shows a popup that previews the rewards of the next level. ProcessData fills the labels from the
 * data and from localized text, including the current level and XP, the next level and the XP
 * still needed. It then flattens each level reward entry's parsed rewards and money into one list
 * for Config.Init. Close cleans up the Config only while data is present.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpPreviewNotificationData : INotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public ILevelUnlockRewards PreviewRewards { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public User.ILevel LevelInfo { get; set; }
        /// <summary>
        /// Always true, so this preview may open while another window is shown.
        /// </summary>
        public bool ShowWhenWindowOpen { get { return true; } }
    }

    public class LevelUpPreviewNotification : AbstractNotification<LevelUpPreviewNotificationData>
    {
        public LevelUpConfig Config;

        public override void Close()
        {
            if (Data != null)
            {
                Config.CleanUp();
                base.Close();
            }
        }

        protected override void ProcessData(LevelUpPreviewNotificationData data)
        {
            Config.TitleLabel.text = data.Title;
            Config.ContentLabel.text = data.Content;
            // Placeholder names and values alternate in pairs. needed_xp is NextLevelXp minus Xp,
            // so 1200 and 950 give 250. It is formatted through StringUtils.FormatNumber.
            Config.NextLevelLabel.text = Loca.Get("level_up_preview_title", new string[] {
                "current_level", data.LevelInfo.Level.ToString(), 
                "current_xp", StringUtils.FormatNumber(data.LevelInfo.CurrentLevelXp), 
                "new_level", data.PreviewRewards.NewLevel.ToString(), 
                "needed_xp", StringUtils.FormatNumber(data.LevelInfo.NextLevelXp-data.LevelInfo.Xp)});
            Config.ContentLabel.text = Loca.Get("level_up_preview_new_cards_msg");
            Config.RewardsLabel.text = Loca.Get("level_up_preview_gratification");
            Config.Init(data.PreviewRewards.Cards.Cast<ICard>(), PrepareRewards(data));
        }

        /// <summary>
        /// Works through the entries in order. Each one adds its parsed rewards if it has any, then
        /// a Money IntReward when its money is positive. No premium entry is made here.
        /// </summary>
        protected virtual IEnumerable<VOReward> PrepareRewards(LevelUpPreviewNotificationData data)
        {
            List<VOReward> rewards = new List<VOReward>();
            foreach (LevelupRewardData lrd in data.PreviewRewards.Rewards)
            {
                if (lrd.Rewards != null)
                {
                    rewards.AddRange(lrd.Rewards);
                }
                if (lrd.Money > 0)
                {
                    rewards.Add(new IntReward { Type = RewardType.Money, Value = lrd.Money});
                }
            }
            return rewards;
        }
    }
}
