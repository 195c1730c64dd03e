/*
 * Buys a refill of charges for an object inside an enclosure at one fixed price. The confirmation
 * text depends on the object's type, and the purchase sends the object's id to the payment
 * service. A successful response updates the local object data and publishes a recharge effect on
 * the owner's cell.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Payment.Requests {
	public class RechargeEnclosureObjectRequest : BasePaymentRequest<PaymentService, RechargeEnclosureObjectResponse> {

		private EnclosureObjectDataProvider _data;
		private int _charges;

		public RechargeEnclosureObjectRequest(EnclosureObjectDataProvider data, IPrice price, PaymentService paymentService, int charges)
			: base (price, 1, paymentService) {
			_data = data;
			_charges = charges;
		}

	    protected override void OnValidatePriceSuccess()
        {
            // The type string is compared exactly. Drinking, feeding and toy each get their own
            // text, and every other type, including a differently cased one, falls back to the
            // generic content. All four pass the charge count under the charges key.
            if (_data.EnclosureObjectType.TypeString.Equals("drinking")){
                ShowConfirmationPopup(
                Loca.Get("purchase_recharge_enclosure_object_title"),
                    Loca.Get("purchase_recharge_enclosure_drink_content", new string[]{"charges", string.Empty + _charges}), "icon_fill_object");
            }
            else if (_data.EnclosureObjectType.TypeString.Equals("feeding")){
                ShowConfirmationPopup(
                Loca.Get("purchase_recharge_enclosure_object_title"),
                    Loca.Get("purchase_recharge_enclosure_feed_content", new string[]{"charges", string.Empty + _charges}), "icon_fill_object");


            }
            else if (_data.EnclosureObjectType.TypeString.Equals("toy")){
                ShowConfirmationPopup(
                Loca.Get("purchase_recharge_enclosure_object_title"),
                    Loca.Get("purchase_recharge_enclosure_toy_content", new string[]{"charges", string.Empty + _charges}), "icon_fill_object");
            }
            else{
                ShowConfirmationPopup(
                Loca.Get("purchase_recharge_enclosure_object_title"),
                    Loca.Get("purchase_recharge_enclosure_object_content2", new string[]{"charges", string.Empty + _charges}), "icon_fill_object");

            }
		}
	    
		protected override void PerformPurchase()
		{
			// Only the object id is sent; the charge count is used for the popup text alone.
			Service.RechargeEnclosureObject(_data.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

        protected override void OnPerformPurchaseSuccess(RechargeEnclosureObjectResponse response)
        {
            base.OnPerformPurchaseSuccess(response);
            // The data is updated after the base handling and before the effect is published, so
            // the effect fires once the object holds its new state.
            _data.UpdateData(response.Data);

            // The effect is placed at the owner's cell and starts half a second later.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.RechargeEffect){
				GameCell = _data.Owner.Spatial.Cell,
				Delay = 0.5f,
            });
        }

	}
}
