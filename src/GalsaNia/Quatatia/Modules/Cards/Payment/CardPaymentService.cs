/*
 * Sends card purchase and unlock calls to the remote "Payment" service and reads the purchase
 * reply. Each call builds a fresh UpJsonCall and calls it directly with callbacks. BuyCardResponse
 * turns its Data payload into a VOCard when the payload is a JSON token with an id.
 */
namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
    using System;
    using GalsaNia.Core.WebServices;
	using GalsaNia.Quatatia.WebServices;

    public class BuyCardResponse : GalsaNia.Quatatia.Payment.PaymentResponse
    {
		private object _data;
		public object Data  
		{
			get
			{
				return this._data;
			}
			set
			{
				this._data = value;
				// Data keeps the raw value in every case; NewCard is set only for a JToken that
				// has an "id" entry, and otherwise keeps its previous value.
				if (value is Newtonsoft.Json.Linq.JToken)
				{
					Newtonsoft.Json.Linq.JToken card = value as Newtonsoft.Json.Linq.JToken;
					if (card["id"] != null)
					{						
						VOCard cardVo = new VOCard();
						// The token is written back to compact JSON text and populated into a new
						// VOCard through RemoteServices.Converter.
						RemoteServices.Converter.PopulateObject(cardVo, card.ToString(Newtonsoft.Json.Formatting.None), true);
						this.NewCard = cardVo;
					}
				}
			}
		}

		public VOCard NewCard { get; set; }
    }

    public class CardPaymentService : BaseService
    {
        public CardPaymentService(IRemoteServices remoting)
            : base(remoting, "Payment")
        {
        }

        public void BuyCard(ICard card, int amount, Action<BuyCardResponse> resultCallback,  Action<WebError> errorCallback = null)
        {
			UpJsonCall<BuyCardResponse> buyCardCall = new UpJsonCall<BuyCardResponse>(this, "buyCard");
			// Arguments are card id, then amount; the error callback may be null.
			buyCardCall.Call(resultCallback, errorCallback, new object[] { card.Id, amount });
        }

		public void UnlockCard(ICard card, Action<UnlockCardResponse> resultCallback,  Action<WebError> errorCallback = null)
		{
			UpJsonCall<UnlockCardResponse> buyCardCall = new UpJsonCall<UnlockCardResponse>(this, "unlockCard");
			buyCardCall.Call(resultCallback, errorCallback, new object[] { card.Id });
		}
    }
}
