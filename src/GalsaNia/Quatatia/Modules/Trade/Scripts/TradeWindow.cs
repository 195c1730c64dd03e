/*
 * Hosts the trade flow in one window made of five panels: parts overview, slot selection, part
 * selection, offer acceptance and partner selection. Each Show method makes exactly one panel
 * visible and sets the advisor and title texts; three of them also check whether the park may
 * trade. The panels share data through this window. The overview's selected card becomes the own
 * card, and the slot panel's selected slot supplies price and identifier. Trade then gathers these
 * values for the trade manager. Inserting or accepting an offer returns the window to the parts
 * overview.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeWindow : BaseWindow
    {
        public UILabel AdvisorTitle;
        public UILabel AdvisorContent;
        public UILabel WindowTitle;
        public PartsOverviewViewModel PartsOverview;
        public TradeSlotSelection SlotSelection;
        public TradeSelection TradeSelection;
        public TradeAcceptViewModel TradeAcceptSelection;
        public TradePartnerSelectionViewModel TradePartnerSelection;
        public ILocalization _loca { get; set; }

        private ITradeManager<ICard> _trade;
        private Park.IFactoryManager _factoryManager;
        private Park.IParkManager _parkManager;
        private ICardManager _cards;
        /// <summary>
        /// Card of the "special_exchange" building, shown in the unlock popup and used to filter
        /// the shop.
        /// </summary>
        private ICard _buildingCard;


        public override void OnAwake()
        {
            base.OnAwake();
            // Uses the factory and card services resolved in registerServices, so those must
            // already be set when OnAwake runs.
            var buildingFac =
                _factoryManager.GetFactory<Park.Factories.BuildingFactory>();
            _buildingCard = _cards.GetCard(buildingFac.GetTemplateByType("special_exchange").card_id);

            
        }

        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferAcceptedMessage>(OnOfferAccepted));
            AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferInserted>(OnOfferInserted));
            ShowPartsOverview();

            
        }

        void CheckRights()
        {
            // When the park cannot trade, a popup names the required building and offers the shop
            // or going back; the panel that was just switched to stays as it is.
            if (!_parkManager.ParkData.CanTrade)
            {
                _bus.Publish(new ShowPopupMessage(this, new Notifications.NotificationConfig(typeof(Notifications.StandardNotification),
                        new Notifications.NotificationButton[]
                        {
                            new Notifications.NotificationButton(_loca.GetString("alert_button_shop_goto_special_buildings"), GotoShop),
                            new Notifications.NotificationButton(_loca.GetString("alert_button_back"), OnClose)
                        },
                        new Notifications.StandardNotificationData
                        {
                            
                            Card = _buildingCard,
                            Title = _loca.GetString("popup_unlock_feature_title"),
                            Content = _loca.GetString("trade_unlock_feature", "requirement", _buildingCard.Translation),
                            OnClose = OnClose
                        })));
            }
        }

        void OnClose (Notifications.INotification not)
        {
            // Closes only while the window is still active, so closing the popup after the window
            // has gone does nothing.
            if (gameObject.activeSelf)
            OnCloseClicked();
        }

        void GotoShop(Notifications.INotification not)
        {
            OnCloseClicked();
            // Opens the shop filtered to the building card's type and category and passes that
            // card's id.
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, 
                new ShopWindowAction()
                {
                    Filter = new CardFilter(_buildingCard.type, _buildingCard.category),
                    CardId = _buildingCard.Id
                }, true));
        }

        protected override void registerServices()
        {
            base.registerServices();
            _trade = _serviceLocator.GetService<ITradeManager<ICard>>();
            _factoryManager = _serviceLocator.GetService<Park.IFactoryManager>();
            // Takes the park manager of the player's own instance, so CheckRights tests the
            // player's park.
            _parkManager = _serviceLocator.GetService<Park.IInstanceManager>().Own.ParkManager;
            _loca = _serviceLocator.GetService<ILocalization>();
            _cards = _serviceLocator.GetService<ICardManager>();

        }

        public void ShowPartsOverview()
        {
            PartsOverview.Show();
            SlotSelection.Hide();
            TradeSelection.Hide();
            TradeAcceptSelection.Hide();
            TradePartnerSelection.Hide();
            AdvisorTitle.text = _loca.GetString("trade_parts_overview_advisor_headline");
            AdvisorContent.text = _loca.GetString("trade_parts_overview_advisor_content");
            WindowTitle.text = _loca.GetString("trade_parts_overview_headline");
        }

        

        public void ShowTradeSlotSelection()
        {
            PartsOverview.Hide();
            SlotSelection.Show(true);
            TradeSelection.Hide();
            TradeAcceptSelection.Hide();
            TradePartnerSelection.Hide();

            CheckRights();
            AdvisorTitle.text = _loca.GetString("trade_overview_advisor_headline");
            AdvisorContent.text = _loca.GetString("trade_overview_advisor_content");
            WindowTitle.text = _loca.GetString("trade_overview_headline");
        }

        public void ShowTradeSlotsOverview()
        {
            PartsOverview.Hide();
            SlotSelection.Show(true);
            TradeSelection.Hide();
            TradeAcceptSelection.Hide();
            TradePartnerSelection.Hide();

            AdvisorTitle.text = _loca.GetString("trade_overview_advisor_headline");
            AdvisorContent.text = _loca.GetString("trade_overview_advisor_content");
            WindowTitle.text = _loca.GetString("trade_overview_headline");
            CheckRights();
        }

        public void ShowTradeSelection()
        {
            PartsOverview.Hide();
            SlotSelection.Hide();
            TradeSelection.Show();
            TradeAcceptSelection.Hide();
            TradePartnerSelection.Hide();
            
            //the part we want to be traded
            TradeSelection.OwnCard.Card = PartsOverview.SelectedCard.Card;

            AdvisorTitle.text = _loca.GetString("trade_request_advisor_headline");
            AdvisorContent.text = _loca.GetString("trade_request_advisor_content");
            WindowTitle.text = _loca.GetString("trade_request_headline");
        }

        public void ShowTradePartnerSelection()
        {

            PartsOverview.Hide();
            SlotSelection.Hide();
            TradeSelection.Hide();
            TradeAcceptSelection.Hide();
            TradePartnerSelection.Show();

            AdvisorTitle.text = _loca.GetString("trade_friend_selection_advisor_headline");
            AdvisorContent.text = _loca.GetString("trade_partner_selection_advisor_content");
            WindowTitle.text = _loca.GetString("trade_friend_selection_headline");

        }

        public void ShowTradeAcceptSelection()
        {
            // The selected offer is handed over before the panel is shown.
            TradeAcceptSelection.SelectedOffer = PartsOverview.OffersOverview.SelectedOffer;
            PartsOverview.Hide();
            SlotSelection.Hide();
            TradeSelection.Hide();
            TradeAcceptSelection.Show();
            TradePartnerSelection.Hide();

            AdvisorTitle.text = _loca.GetString("trade_selection_headline");
            AdvisorContent.text = _loca.GetString("trade_selection_advisor_content");
            WindowTitle.text = _loca.GetString("trade_parts_overview_headline");
            CheckRights();
        }



        public void Trade()
        {
            // Looks up the public method named "Trade" on the manager's runtime type and calls it
            // with positional arguments: own card, requested card, slot price, slot identifier,
            // whether the request is a random card, and the chosen friend. Their order and types
            // must match that method's parameters, or Invoke throws at run time.
            this._trade.GetType().GetMethod("Trade").Invoke(_trade, new object[]
             {
                 TradeSelection.OwnCard.Card, TradeSelection.TradeCard.Card,
                 SlotSelection.SelectedTradeSlot.Price,
                 SlotSelection.SelectedTradeSlot.Identifier, TradeSelection.TradeCard.Card is VORandomCard,
                 TradePartnerSelection.SelectedFriend
             });
        }

        public void AcceptOffer()
        {
            // Price and identifier come from the offers overview, not from a selected slot.
            _trade.AcceptOffer(PartsOverview.OffersOverview.SelectedOffer,PartsOverview.OffersOverview.InsertPrice, PartsOverview.OffersOverview.Identifier);
        }

        void OnOfferInserted(TradeOfferInserted msg)
            {
                // After an offer is inserted, the window returns to the parts overview, as it does
                // after an accept.
                ShowPartsOverview();
            }

        void OnOfferAccepted(TradeOfferAcceptedMessage msg)
        {
            ShowPartsOverview();
        }
    }
}
