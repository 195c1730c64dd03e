/*
 * Wraps the remote "Shop" service for card requests. The constructor builds one UpJsonCall per
 * remote method, and each public method creates a WebMessage, lets the matching call fill it with
 * its arguments, and queues it on RemoteServices. Requests are queued rather than sent inline, so
 * results come back through the call objects and not as return values.
 */
namespace GalsaNia.Quatatia.Modules.Cards
{
	using GalsaNia.Core.WebServices;
	using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
	using GalsaNia.Quatatia.WebServices;

	public class CardService : BaseService
	{
		/// <summary>
		/// Built once in the constructor and reused by every request; the type argument is the
		/// response class the reply is read into.
		/// </summary>
		public UpJsonCall<GetLibraryCardsResponse> getLibraryCards;
		public UpJsonCall<GetAllCardsResponse> getAllCards;
		public UpJsonCall<DataTransfer.SellCardResponse> sellCard;
		public UpJsonCall<DataTransfer.ReleaseCardResponse> releaseCard;

		public UpJsonCall<GalsaNia.Quatatia.Payment.VOPrice> getUnlockCardPrice;

		public CardService(IRemoteServices remoting)
			: base(remoting, "Shop")
		{
			getAllCards = new UpJsonCall<GetAllCardsResponse>(this, "getAllCards");
			getLibraryCards = new UpJsonCall<GetLibraryCardsResponse>(this, "getLibraryCards");
			sellCard = new UpJsonCall<SellCardResponse>(this, "sellCard");
			releaseCard = new UpJsonCall<ReleaseCardResponse>(this, "releaseCard");

			getUnlockCardPrice = new UpJsonCall<GalsaNia.Quatatia.Payment.VOPrice>(this, "getUnlockCardPrice");
		}

		/// <summary>
		/// Sends the checksum as the only argument, or null when none is given; GetAllCardsResponse
		/// carries a checksum_matches flag for this value.
		/// </summary>
		public void GetAllCards(string checkSum = null)
		{
			WebMessage message = RemoteServices.CreateMessage();
			getAllCards.PrepareMessage(message, new object[] { checkSum });
			RemoteServices.QueueMessage(getAllCards, message);
		}

		public void GetLibraryCards()
		{
			WebMessage message = RemoteServices.CreateMessage();
			getLibraryCards.PrepareMessage(message);
			RemoteServices.QueueMessage(getLibraryCards, message);
		}

		public void SellCard(ICard card, int amount)
		{
			WebMessage message = RemoteServices.CreateMessage();
			// Arguments go in the order card id, then amount; ReleaseCard uses the same layout.
			sellCard.PrepareMessage(message, new object[] { card.Id, amount });
			RemoteServices.QueueMessage(sellCard, message);
		}

		public void ReleaseCard(ICard card, int amount)
		{
			WebMessage message = RemoteServices.CreateMessage();
			releaseCard.PrepareMessage(message, new object[] { card.Id, amount });
			RemoteServices.QueueMessage(releaseCard, message);
		}

		public void GetUnlockCardPrice()
		{
			WebMessage message = RemoteServices.CreateMessage();
			getUnlockCardPrice.PrepareMessage(message);
			RemoteServices.QueueMessage(getUnlockCardPrice, message);
		}
	}
}
