/*
 * Buys an extension of the park's building zone in a given direction. After the base validates
 * prices, a confirmation popup offers one button per price option. Picking one selects that price
 * and checks the balance on the client. If the balance is sufficient, the request goes to the
 * payment service. A successful response resizes the park and refreshes the zoo extension
 * statistic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Payment.Requests {

	public class ExpandBuildingZoneRequest : BasePaymentRequest<PaymentService, ExpandBuildingZoneResponse> {

		private IParkManager _park;
		private IStatistics _statistics;
		private string _direction;

		public ExpandBuildingZoneRequest(IParkManager park, IStatistics statistics, IEnumerable<IPrice> prices, string direction, PaymentService paymentService)
			: base (prices, paymentService, 1) {
			_direction = direction;
			_park = park;
			_statistics = statistics;
		}

		protected override void OnValidatePriceSuccess()
		{
			var buttons = new List<NotificationButton>();
			foreach(var price in _priceOptions) {
				buttons.Add(new PriceNotificationButton(price, OnBuyClosed));
			}
			buttons.Add(new NotificationButton(Loca.Get("alert_button_cancel")));
			string description = Loca.Get("purchase_expand_building_zone_content");
			var count = _priceOptions.Count();
			// With two options, for example, the popup shows two price buttons plus cancel, and
			// the content gains a line asking the player to choose.
			if (count > 1) {
				description = description + " " + Loca.Get("purchase_expand_building_zone_choose_price");
			}
			ShowConfirmationPopup(Loca.Get("purchase_expand_building_zone_title"), description, "park_extend", buttons.ToArray());
		}

		private void OnBuyClosed(INotification notification, IPrice price) {
			SelectPrice(price);
			ValidatePriceOnClient();
		}

		protected override bool ValidatePriceOnClient(IPrice price = null)
		{
			// Reports an Invalid failure before throwing, so listeners learn of it even though the
			// exception stops the flow.
			if (UserLevel == null || Balance == null){
				OnFail(PaymentFailure.Invalid);
				throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			SimplePrice candidate = new SimplePrice(_selectedPrice.Price, _selectedPrice.Currency);
			if (Balance.Balance.IsSufficient(candidate) == false) {
				// Any currency other than Default is reported as missing premium currency.
				OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.InsufficientCurrency : PaymentFailure.InsufficientCurrencyPremium);
				return false;
			}

			PerformPurchase();
			return true;
		}
		
		protected override void OnPerformPurchaseSuccess(ExpandBuildingZoneResponse response)
		{
			// The base handling runs before the park is resized with the returned zone data.
			base.OnPerformPurchaseSuccess(response);
			_park.ResizePark(response.data);
			_statistics.RefreshStat("zoo_extensions");
		}

		protected override void PerformPurchase()
		{
			Service.ExpandBuildingZone(_selectedPrice.Identifier, this._direction, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}
		
	}
}
