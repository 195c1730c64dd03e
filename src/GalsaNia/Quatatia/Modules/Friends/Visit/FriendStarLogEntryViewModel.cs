/*
 * Shows one log entry of friendship stars: a date label, a star sprite, a background and an
 * optional tooltip key. Assigning LogEntry redraws at once. The sprite and tooltip depend on
 * whether jobs_done_player is set and whether jobs_done reached 10.
 */
namespace GalsaNia.Quatatia.Modules.Friends.Visit
{
    using GalsaNia.Core.Utils;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.ToolTips;

    using UnityEngine;

    public class FriendStarLogEntryViewModel : MonoBehaviour
    {
        public UILabel DateLabel;

        public UISprite StarSprite;

        public UISprite Background;

        public ToolTip ToolTip;

        private VOFriendStarLogEntry _logEntry;

        public VOFriendStarLogEntry LogEntry
        {
            get
            {
                return this._logEntry;
            }

            set
            {
                this._logEntry = value;

                this.Refresh();
            }
        }

        private void Start()
        {
        }

        private void Refresh()
        {
            // The three required widgets are checked on every refresh; if any is missing, the
            // error is logged and nothing is drawn.
            if (this.DateLabel == null || this.StarSprite == null || this.Background == null)
            {
                Logger.Log("The StarLogEntry doesn't have the required components!", LogLevel.Error);
                return;
            }

            // An empty entry clears the date, shows the default star and hides the background.
            if (this._logEntry == null)
            {
                this.DateLabel.text = string.Empty;
                this.StarSprite.spriteName = "freundschaftsstern02";
                this.Background.gameObject.SetActive(false);
                return;
            }

            this.Background.gameObject.SetActive(true);
            this.DateLabel.text = DateUtils.DateOnlyString(this._logEntry.date);

            // Both conditions give the first sprite. With jobs_done alone, 10 or more gives the
            // fourth sprite, and both of these cases use the helped tooltip. With jobs_done_player
            // alone, the third sprite is shown. With neither, the second sprite is shown. Both of
            // these cases use the not-helped tooltip.
            if (this._logEntry.jobs_done_player && this._logEntry.jobs_done >= 10)
            {
                this.StarSprite.spriteName = "freundschaftsstern01";
                if (this.ToolTip != null)
                {
                    this.ToolTip.LocaKey = "tt_friend_helped";
                }
            }
            else if (this._logEntry.jobs_done >= 10)
            {
                this.StarSprite.spriteName = "freundschaftsstern04";
                if (this.ToolTip != null)
                {
                    this.ToolTip.LocaKey = "tt_friend_helped";
                }
            }
            else if (this._logEntry.jobs_done_player)
            {
                this.StarSprite.spriteName = "freundschaftsstern03";
                if (this.ToolTip != null)
                {
                    this.ToolTip.LocaKey = "tt_friend_not_helped";
                }
            }
            else
            {
                this.StarSprite.spriteName = "freundschaftsstern02";
                if (this.ToolTip != null)
                {
                    this.ToolTip.LocaKey = "tt_friend_not_helped";
                }
            }
        }
    }
}
