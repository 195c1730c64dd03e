using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.WebServices;
using System;

namespace GalsaNia.Quatatia.Payment
{
    public class PaymentService : BaseService
    {
        /// <summary>
        /// All calls are sent under the remote service name "Payment".
        /// </summary>
        public PaymentService(IRemoteServices remoting) : base(remoting, "Payment") { }

        /// <summary>
        /// Fetch Buy Options. 
        /// </summary>
        /// <param name="option">Identifier of option to fetch</param>
        /// <param name="resultCallback">Called after completion</param>
        /// <param name="errorCallback">Called on error</param>
        public void GetBuyOptions(string option, Action<GetBuyOptionsResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            // Passing null for option is used to fetch every option.
            var call = new UpJsonCall<GetBuyOptionsResponse>(this, "getBuyOptions");
            call.Call(resultCallback, errorCallback, option);
        }

        /// <summary>
        /// Exchange money
        /// </summary>
        /// <param name="amount">The amount of premium currency to exchange</param>
        /// <param name="resultCallback">Called after completion</param>
        /// <param name="errorCallback">Called on error</param>
        public void ExchangeMoney(int amount, Action<ExchangeMoneyResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            // The amount is in premium currency. The server decides how much standard currency it
            // gives.
            var call = new UpJsonCall<ExchangeMoneyResponse>(this, "exchangeMoney");
            call.Call(resultCallback, errorCallback, amount);
        }

        /// <summary>
        /// Expand park
        /// </summary>
        /// <param name="paymentIdentifier">The current payment plan</param>
        /// <param name="direction">Direction to expand in (left or right)</param>
        /// <param name="resultCallback">Called after completion</param>
        /// <param name="errorCallback">Called on error</param>
        public void ExpandBuildingZone(string paymentIdentifier, string direction, Action<ExpandBuildingZoneResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            // The remote method is named "expandPark", not after this method.
            var call = new UpJsonCall<ExpandBuildingZoneResponse>(this, "expandPark");
            call.Call(resultCallback, errorCallback, paymentIdentifier, direction);
        }

        public void RechargeEnclosureObject(int id, Action<RechargeEnclosureObjectResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            // The enclosure object is identified to the server by its numeric id only.
            var call = new UpJsonCall<RechargeEnclosureObjectResponse>(this, "rechargeEnclosureObject");
            call.Call(resultCallback, errorCallback, id);
        }

    }
}
