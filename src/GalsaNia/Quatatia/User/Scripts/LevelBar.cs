/*
 * Shows the level number, an xp fill and a tooltip built from any ILevel, on a Unity HUD element.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.User.Scripts
{
	public class LevelBar:MonoBehaviour
	{
		public UISprite CurrentXpFill;
		public UILabel CurrentLevel;
		public ToolTip LevelToolTip;
		
		public LevelBar () {}

		public void UpdateLevel(ILevel level)
		{
			CurrentLevel.text = level.Level + string.Empty;
			long xpNeeded = (level.NextLevelXp - level.CurrentLevelXp);
			// Computes progress within the current level. With CurrentLevelXp 100, NextLevelXp 300
			// and Xp 200, xpNeeded is 200 and partDone is 0.5, so the fill is 0.27 + 0.165 =
			// 0.435.
			var partDone = (System.Convert.ToSingle(level.Xp) - System.Convert.ToSingle(level.CurrentLevelXp)) / System.Convert.ToSingle(xpNeeded);
			const float levelbarMultiplicator = 0.33f; // since the LevelBar only is 33% of the whole HUD Bar.
			CurrentXpFill.fillAmount = 0.27f + partDone * levelbarMultiplicator;
			LevelToolTip.Text = Loca.Get("game_module_points_till_next_level", new string[] {
				"curPoints", StringUtils.FormatNumber(level.CurrentLevelXp),
				"neededPoints", StringUtils.FormatNumber (level.NextLevelXp),
				"diffPoints", StringUtils.FormatNumber (xpNeeded)
			});
		}
	}
}
