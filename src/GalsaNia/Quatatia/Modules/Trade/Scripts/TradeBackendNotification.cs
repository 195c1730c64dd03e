/*
 * Fills a backend-driven trade notification with a title, advisor text, the offered and requested
 * cards and optional subtitles, after the base class has processed the same data.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts {
    public class TradeBackendNotification : BackendNotification<TradeBackendNotificationData<ICard>> {

        public TradeCardViewModel OfferedCard;

        public TradeCardViewModel RequestedCard;

		public UILabel AdvisorTitle;

		public UILabel AdvisorContent;

        public UILabel LeftSubTitle;

        public UILabel RightSubTitle;

        public UILabel TitleLabel;

        protected override void ProcessData(TradeBackendNotificationData<ICard> data)
		{
			base.ProcessData(data);

            // The title appears in both the header and the advisor box.
            TitleLabel.text = data.Title;
            AdvisorTitle.text = data.Title;
            AdvisorContent.text = data.Content;

            // A card view is assigned only when Offer or Request is an ICard. Otherwise it keeps
            // whatever it showed before.
            if (data.Offer is ICard)
			{
				OfferedCard.Card = data.Offer as ICard;
			}

			if (data.Request is ICard)
			{
				RequestedCard.Card = data.Request as ICard;
			}

            // A subtitle label wired on the prefab is filled when the data has text and hidden
            // when that text is null or empty. A label that is not wired up is skipped. A hidden
            // label is not re-activated here when later data has text.
            if (LeftSubTitle != null && !string.IsNullOrEmpty(data.LeftSubTitle)) 
            {
                LeftSubTitle.text = data.LeftSubTitle;
            } else if (LeftSubTitle != null) { // if LeftSubTitle is null, but does exist on UI Prefab
                LeftSubTitle.gameObject.SetActive(false);
            }

            if (RightSubTitle != null && !string.IsNullOrEmpty(data.RightSubTitle)) 
            {
                RightSubTitle.text = data.RightSubTitle;
            } else if (RightSubTitle != null) { // if RightSubTitle is null, but does exist on UI Prefab
                RightSubTitle.gameObject.SetActive(false);
            }
		}
    }
}
