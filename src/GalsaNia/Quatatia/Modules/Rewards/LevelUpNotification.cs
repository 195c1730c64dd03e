/*
 * Shows the level-up popup built from a backend notification. ProcessData sets the localized
 * labels, adds the granted money and premium to the server's rewards, and passes the cards and
 * rewards to the animated Config. When the opening animation finishes, and only if the data asked
 * for fireworks, nine effects are set up with random colours and positions. A coroutine then
 * spawns one firework prefab for each effect, 0.4 s apart. Close cleans up the Config only while
 * data is present.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    /// <summary>
    /// Notification data for the level-up popup: the parsed level-up payload and a flag that asks
    /// for fireworks.
    /// </summary>
    public class LevelUpNotificationData : BackendNotificationData
    {
        public LevelUpInfo LevelRewards { get; set; }
        public bool ShowFireworks { get; set; }

        /// <summary>
        /// This popup is never shown while another window is open. The preview data further on
        /// returns true here.
        /// </summary>
        public override bool ShowWhenWindowOpen { get { return false; } }
    }

    public class LevelUpNotification : BackendNotification<LevelUpNotificationData>
    {
        public LevelUpAnimatedConfig Config;
        public GameObject Firework;

        /// <summary>
        /// Copied from the data in ProcessData and cleared once the fireworks start, so they play
        /// at most once for each set of data.
        /// </summary>
        private bool _fireFirework;

        /// <summary>
        /// With no data, nothing is closed at all, including the base popup.
        /// </summary>
        public override void Close()
        {
            if (Data != null)
            {
                Config.CleanUp();
                base.Close();
            }
        }

        protected override void ProcessData(LevelUpNotificationData data)
        {
            base.ProcessData(data);
            _fireFirework = data.ShowFireworks;

            Config.TitleLabel.text = Loca.Get("popup_levelup_headline");
            // Adds the new level number after a colon, for example the localized title followed by
            // ": 5".
            Config.NextLevelLabel.text = Loca.Get("level_up_popup_new_level_title") + ": " + data.LevelRewards.NewLevel;
            Config.ContentLabel.text = Loca.Get("level_up_popup_new_cards_msg");
            Config.RewardsLabel.text = Loca.Get("level_up_popup_gratification");
            // The cards are passed through as ICard. The reward list comes from PrepareRewards, so
            // money and premium show up next to the server's rewards.
            Config.Init(Data.LevelRewards.Cards.Cast<ICard>(), PrepareRewards(Data));

        }

        /// <summary>
        /// The server's rewards come first, followed by a Money and then a Premium IntReward, each
        /// only when its amount is positive. For example, two rewards with Money 500 and Premium 0
        /// give three entries: the two rewards, then Money 500.
        /// </summary>
        protected virtual IEnumerable<VOReward> PrepareRewards(LevelUpNotificationData data)
        {
            List<VOReward> rewards = new List<VOReward>();
            rewards.AddRange(data.LevelRewards.Rewards);
            if (data.LevelRewards.Money > 0)
            {
                rewards.Add(new IntReward { Type = RewardType.Money, Value = data.LevelRewards.Money });
            }
            if (data.LevelRewards.Premium > 0)
            {
                rewards.Add(new IntReward { Type = RewardType.Premium, Value = data.LevelRewards.Premium });
            }
            return rewards;
        }

        #region firework
        /// <summary>
        /// Filled by PrepareFirework and walked through by StartFirework.
        /// </summary>
        private EffectConfig[] _effects
        {
            get;
            set;
        }

        /// <summary>
        /// The base handling runs first. The flag is cleared after the coroutine starts, so a later
        /// animation end does not start the fireworks again.
        /// </summary>
        public override void OnAnimFinished()
        {
            base.OnAnimFinished();

            if (_fireFirework)
            {
                PrepareFirework();
                StartCoroutine(StartFirework());
                _fireFirework = false;
            }
        }

        protected void PrepareFirework()
        {
            // The palette colours are written as byte components divided by 255, which gives the 0
            // to 1 range that Color expects.
            Color[] colors = new Color[]
            {
                new Color(1f, (float)0xed / 255, (float)0x85 / 255),
                new Color((float)0x98 / 255, (float)0x83 / 255, (float)0xa8 / 255),
                new Color((float)0xfa / 255, (float)0xd0 / 255, (float)0xa0 / 255),
                new Color((float)0xde / 255, (float)0x8c / 255, (float)0x8f / 255),
                new Color((float)0xb0 / 255, (float)0xd7 / 255, (float)0xe8 / 255)
            };

            // Nine effects. Each position draws x and y from either [-1, 0] or [0, 1], which puts
            // each burst in a chosen quadrant around the origin.
            _effects = new EffectConfig[]
            {
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(-1f, 0f), UnityEngine.Random.Range(-1f, .0f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(-1f, 0f), UnityEngine.Random.Range(0f, 1f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(-1f, 0f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(-1f, 0f), UnityEngine.Random.Range(0f, 1f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(-1f, 0f), UnityEngine.Random.Range(-1f, 0f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f))
                },
                new EffectConfig
                {
                    EffectColor = colors[UnityEngine.Random.Range(0, colors.Length-1)],
                    Position = new Vector2(UnityEngine.Random.Range(-1f, 0f), UnityEngine.Random.Range(0f, 1f))
                }
            };
        }
        /// <summary>
        /// The wait comes before each burst, so the first firework appears 0.4 s after the start
        /// and the ninth at 3.6 s.
        /// </summary>
        private IEnumerator StartFirework()
        {
            foreach (EffectConfig effect in _effects)
            {
                yield return new WaitForSeconds(.4f);
                ShowFirework(effect);
            }
        }

        /// <summary>
        /// Position and EffectColor are read through .Value, so both must be set on every effect,
        /// and PrepareFirework sets both.
        /// </summary>
        private void ShowFirework(EffectConfig c)
        {
            GameObject go = NGUITools.AddChild(gameObject, Firework);
            // Sets the world position from the effect's x and y, with z at 0.
            go.transform.position = new Vector3(c.Position.Value.x, c.Position.Value.y);
            // The firework prefab must have a ParticleSystem on its root. GetComponentsInChildren
            // also returns that root, so it gets the colour again in the loop.
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            ps.startColor = c.EffectColor.Value;
            foreach (ParticleSystem subPS in go.GetComponentsInChildren<ParticleSystem>())
            {
                subPS.startColor = c.EffectColor.Value;
            }
        }
        #endregion
    }
}
