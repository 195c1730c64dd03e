/*
 * Pays the instant price to finish a building under construction. Once the price is validated a
 * confirmation popup is shown, and the purchase calls ParkPaymentService.FinishBuilding with the
 * building's id. On success the building is refreshed from the returned data, and a
 * GameEntityFinishedMessage announces it with its card.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Park.Payment
{
    public class FinishBuildingResponse : PaymentResponse
    {
        /// <summary>
        /// Raw JSON handed unchanged to BuildingDataProvider.UpdateData.
        /// </summary>
        public Newtonsoft.Json.Linq.JToken Data { get; set; }
    }

    public class FinishBuildingRequest : BasePaymentRequest<ParkPaymentService, FinishBuildingResponse>
    {
        private ICardManager _cards;

        public FinishBuildingRequest(BuildingDataProvider building, IPrice price, ParkPaymentService paymentService)
            : base(price, AssetUpgrade.PriceLevel.Instant, paymentService)
        {
            Building = building;
            _cards = ServiceLocator.Instance.GetService<ICardManager>();
        }

        public BuildingDataProvider Building { get; private set; }

        #region implemented abstract members of BasePaymentRequest

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_finish_building_title"),
                                    Loca.Get("purchase_finish_building_content"),
                                    "fertigstellen_farbig_gross");
        }

        protected override void PerformPurchase()
        {
            // The result and fault go to the base class handlers, which lead to
            // OnPerformPurchaseSuccess on success.
            Service.FinishBuilding(Building.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        protected override void OnPerformPurchaseSuccess(FinishBuildingResponse response)
        {
            base.OnPerformPurchaseSuccess(response);

            // update
            Building.UpdateData(response.Data);
            // Simulation is refreshed only after UpdateData has applied the response, the
            // construction module first and then the building, and the finished message goes out
            // after both.
            Building.Owner.GetModule<ConstructionModule>().UpdateSimulation();
            Building.UpdateSimulation();

            // publish message
            Bus.Publish(new GameEntityFinishedMessage(this, Building.Owner, _cards.GetCard(Building.CardId)));
        }

        #endregion
    }
}
