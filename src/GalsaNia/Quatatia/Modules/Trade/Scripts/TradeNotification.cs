/*
 * Fills a client-side trade notification with a title, advisor text, the offered and requested
 * cards and optional subtitles, using the same layout rules as the backend trade notification.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts {
    public class TradeNotification : AbstractNotification<TradeNotificationData<ICard>>
    {

        public TradeCardViewModel OfferedCard;

        public TradeCardViewModel RequestedCard;

		public UILabel AdvisorTitle;

		public UILabel AdvisorContent;

        public UILabel LeftSubTitle;

        public UILabel RightSubTitle;

        public UILabel TitleLabel;

        protected override void ProcessData(TradeNotificationData<ICard> data)
		{
            // The title is written to both the header and the advisor box.
            TitleLabel.text = data.Title;
            AdvisorTitle.text = data.Title;
            AdvisorContent.text = data.Content;

            // Cards are assigned only when Offer or Request is an ICard. Otherwise the card views
            // keep their previous content.
            if (data.Offer is ICard)
			{
				OfferedCard.Card = data.Offer as ICard;
			}

			if (data.Request is ICard)
			{
				RequestedCard.Card = data.Request as ICard;
			}
            
            // Each subtitle label that exists on the prefab is filled when the data has text and
            // hidden when it is null or empty. A hidden label is not shown again by this method.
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
