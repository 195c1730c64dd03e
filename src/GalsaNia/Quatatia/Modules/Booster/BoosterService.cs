using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Booster.DataTransfer;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster
{
	/// <summary>
	/// Lobby Dienst zum Holen von Booster-Daten
	/// </summary>
	public class BoosterService : BaseService 
	{
		/// <summary>
		/// holt Anzahl Booster des Users
		/// </summary>
		public UpJsonCall<GetBoosterCountResponse> getBoosterCount;
		/// <summary>
		/// holt Daten der aktuellen Boosterrevealsession
		/// </summary>
		public UpJsonCall<GetOpenBoosterResponse> getOpenBooster;
		/// <summary>
		/// deckt Carte auf
		/// </summary>
		public UpJsonCall<RevealCardResponse> revealCard;
		/// <summary>
		/// mith diesem Call schließt er die Session (wird beim Start der aktuellen nicht mehr getriggert)
		/// </summary>
		public UpJsonCall<SuccessResponse> openBooster;
		/// <summary>
		/// holt Carten der aktuellen Session
		/// </summary>
		public UpJsonCall<System.Collections.Generic.List<RevealCardResponse>> revealRandomBoosterCards;
        /// <summary>
        /// holt die aufgedeckten Karten und schließt den BoosterGame
        /// </summary>
        public UpJsonCall<System.Collections.Generic.List<VOCard>> redeemCards;
		
		/// <summary>
		/// Every call is built once here against the "Booster" service, so the public handlers can
		/// be subscribed to before any request is queued.
		/// </summary>
		public BoosterService(IRemoteServices remoting) : base(remoting, "Booster")
		{
			getBoosterCount = new UpJsonCall<GetBoosterCountResponse>(this, "getBoosterCount");
			getOpenBooster = new UpJsonCall<GetOpenBoosterResponse>(this, "getOpenBooster");
			revealCard = new UpJsonCall<RevealCardResponse>(this, "revealCard");
			openBooster = new UpJsonCall<SuccessResponse>(this, "openBooster");
			revealRandomBoosterCards = new UpJsonCall<System.Collections.Generic.List<RevealCardResponse>>(this, "revealRandomBoosterCards");
            // The client field is named redeemCards but the server method is "endBoosterGame";
            // renaming either side breaks the mapping.
            redeemCards = new UpJsonCall<System.Collections.Generic.List<VOCard>>(this, "endBoosterGame");
		}
		
		/// <summary>
		/// Each request method only queues a message; results arrive later through the matching
		/// UpJsonCall field, not as a return value.
		/// </summary>
		public void GetBoosterCount()
		{
			WebMessage message = RemoteServices.CreateMessage();
			getBoosterCount.PrepareMessage(message);
			RemoteServices.QueueMessage(getBoosterCount, message);
		}
		
		/// <summary>
		/// qualityId is passed through unchecked; per the openBooster field comment, this call
		/// closes the session.
		/// </summary>
		public void OpenBooster(int qualityId)
		{
			var message = RemoteServices.CreateMessage();
			openBooster.PrepareMessage(message, qualityId);
			RemoteServices.QueueMessage(openBooster, message);
		}
		
		public void GetOpenBooster()
		{
			WebMessage message = RemoteServices.CreateMessage();
			getOpenBooster.PrepareMessage(message);
			RemoteServices.QueueMessage(getOpenBooster, message);
		}
		
		/// <summary>
		/// boosterId and slotId are sent in this order and must match the server's parameter order.
		/// </summary>
		public void RevealCard(int boosterId, int slotId)
		{
			WebMessage message = RemoteServices.CreateMessage();
			revealCard.PrepareMessage(message, boosterId, slotId);
			RemoteServices.QueueMessage(revealCard, message);
		}
		
		/// <summary>
		/// The reply is a list because several cards may be revealed at once.
		/// </summary>
		public void RevealRandomCards(int boosterId)
		{
			WebMessage message = RemoteServices.CreateMessage();
			revealRandomBoosterCards.PrepareMessage(message, boosterId);
			RemoteServices.QueueMessage(revealRandomBoosterCards, message);
		}
		
        /// <summary>
        /// Ends the booster game for boosterId; the reply lists the cards that were kept.
        /// </summary>
        public void RedeemCards(int boosterId)
		{
			WebMessage message = RemoteServices.CreateMessage();
            redeemCards.PrepareMessage(message, boosterId);
            RemoteServices.QueueMessage(redeemCards, message);
		}
	}
}
