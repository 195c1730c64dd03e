/*
 * Places clickable expansion buttons along three edges of the player's own park and turns a click
 * into a paid expansion request. Awake resolves the services and subscribes to three park
 * messages. The first ParkMessage that arrives while the own park is current builds the buttons,
 * and each resize message rebuilds them. A click reads the button's direction and asks the payment
 * manager to run an ExpandBuildingZoneRequest when a matching buy option exists, then rebuilds the
 * buttons. _expansionButtons holds every live button, so park switches can fade them and rebuilds
 * can unhook and destroy them; OnDestroy disposes the subscriptions made in Awake.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Notifications;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Scripts
{
    public class ParkExpansions : MonoBehaviour
    {
        public Camera GameCam;
        public Camera UICam;

        /// <summary>
        /// Prefix for buy option ids, with the current expansion count appended: a count of 2 gives
        /// expand_park_fee2 and expand_park_fee2_free.
        /// </summary>
        public const string EXPAND_PARK_FEE_BASEIDENTIFIER = "expand_park_fee";

        public GameObject ButtonPrefab;

        private IPaymentManager _payment;

        private IMessageBus _messageBus;

        private List<GameObject> _expansionButtons;

        private IInstanceManager _instanceManager;

        private bool _isInitialized;

        private IStatistics _statistics;

        /// <summary>
        /// True while a park other than the own one is shown; new buttons read this flag so they
        /// start hidden.
        /// </summary>
        private bool _hideButtons;

        private MessageSubscriptionToken[] _subscriptions;

        public IEnumerable<GameObject> ExpansionButtons { get { return _expansionButtons; } }

        void Awake()
        {
            var service = ServiceLocator.Instance;

            _instanceManager = service.GetService<IInstanceManager>();

            _payment = service.GetService<IPaymentManager>();
            _messageBus = service.GetService<IMessageBus>();
            // The tokens are kept so OnDestroy can unsubscribe, and the handlers can only fire
            // after Awake has run.
            _subscriptions = new[] {
                _messageBus.Subscribe<ParkMessage>(OnParkReceived),
                _messageBus.Subscribe<ParkResizeMessage>(OnParkResized),
                _messageBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched)
            };
            _statistics = service.GetService<IStatistics>();
        }

        void OnDestroy()
        {
            foreach (var subscription in _subscriptions)
                subscription.Dispose();
        }

        private void OnParkReceived(ParkMessage message)
        {
            // The buttons are built once. ParkMessages after the first build are ignored, and a
            // message that arrives while another park is current is skipped, which leaves setup to
            // a later message.
            if (_isInitialized)
            {
                return;
            }
            if (_instanceManager.Current != _instanceManager.Own)
            {
                return;
            }
            _expansionButtons = new List<GameObject>();
            CreateExpansionButtons();
            _isInitialized = true;
        }

        private void OnParkSwitched(ParkSwitchedMessage m)
        {
            // Buttons are faded through alpha rather than destroyed, so the same list is reused
            // when switching back.
            _hideButtons = !m.IsOwn;
            foreach (var item in _expansionButtons)
            {
                item.GetComponent<UIWidget>().alpha = m.IsOwn ? 1 : 0;
            }
        }

        private void CreateExpansionButtons()
        {
            var park = _instanceManager.Own.ParkManager.ParkData;
            // Park bounds are in cell units, and buttons are spaced every 10 cells along the left,
            // top and right edges.
            var parkzone = new Core.Game.Rectangle2D(park.cell_x, park.cell_y, park.cell_width, park.cell_height);

            const int BUTTON_PADDING = 10;

            // Only create upper buttons, if park has not reached max size
            if (parkzone.X > -50)
            {
                // Calc padding and start buttons for left side of park
                float posY = parkzone.Y + BUTTON_PADDING / 2;
                // BUTTON_PADDING / 2 is integer division and gives 5. With Y=0 and Height=30,
                // buttons go at posY 5 and 15, and the loop stops at 25 because 35 is not below
                // 30.
                while (posY + BUTTON_PADDING < parkzone.Y + parkzone.Height)
                {
                    AddExpansionButton("expand_up_left", parkzone.X - 5, posY, "nw");
                    posY += BUTTON_PADDING;
                }        
            }

            // Top-edge buttons sit 5 cells outside the park and are only made while Y is above
            // -70.
            if (parkzone.Y > -70)
            {
                // Calc padding and start buttons for top side of park
                float posX;
                for (posX = parkzone.X + BUTTON_PADDING / 2; posX + BUTTON_PADDING < parkzone.X + parkzone.Width; posX += BUTTON_PADDING)
                {
                    AddExpansionButton("expand_up_right", posX, parkzone.Y - 5, "ne");
                }
            }
            // Only create right buttons, if park has not reached max size
            if (parkzone.X + parkzone.Width < 200)
            {
                // Calc padding and start buttons for right side of park
                float posY = parkzone.Y + BUTTON_PADDING / 2;
                // Right-edge buttons sit 5 cells beyond X + Width and are only made while that
                // edge is below 200.
                while (posY + BUTTON_PADDING < parkzone.Y + parkzone.Height)
                {
                    AddExpansionButton("expand_down_right", parkzone.X + parkzone.Width + 5, posY, "se");
                    posY += BUTTON_PADDING;
                }
            }
        }

        private void AddExpansionButton(string skin, float posX, float posY, string direction)
        {
            // Each button is a child of this object, and its click is routed to OnExpand.
            var buttonGo = NGUITools.AddChild(gameObject, ButtonPrefab);
            UIEventListener.Get(buttonGo).onClick += OnExpand;

            var button = buttonGo.GetComponent<UIButton>();
            // Assign Sprites
            button.disabledSprite = "b_" + skin + "_n";
            button.hoverSprite = "b_" + skin + "_s";
            button.normalSprite = "b_" + skin + "_n";
            button.pressedSprite = "b_" + skin + "_a";

            var expansionBtn = buttonGo.GetComponent<ExpansionButton>();
            // The cell Y coordinate is negated onto world z, and y stays at 0.
            expansionBtn.Position = new Vector3(posX, 0, -posY);
            expansionBtn.GameCam = GameCam;
            expansionBtn.UICam = UICam;
            expansionBtn.Direction = direction;

            buttonGo.GetComponent<UIWidget>().alpha = _hideButtons ? 0 : 1; // Park switching fix

            // Tracking the button here lets RemoveButtons unhook and destroy it later.
            _expansionButtons.Add(buttonGo);
        }

        private void OnExpand(GameObject go)
        {
            var expansionBtn = go.GetComponent<ExpansionButton>();
            // The current expansion count selects which fee options apply.
            ExpandBuildingZone(expansionBtn.Direction, _instanceManager.Own.ParkManager.ParkData.Expansions);

            // Buttons are rebuilt at once from the current park data, and OnParkResized rebuilds
            // them again when a resize message arrives.
            RemoveButtons();
            CreateExpansionButtons();
        }

        /// <summary>
        /// Collects the paid buy option, the free one, or both for this expansion step and submits
        /// a single request that offers them. When neither option exists, nothing is sent and no
        /// error is raised.
        /// </summary>
        public void ExpandBuildingZone(string direction, int expansionCount)
        {
            var paymentOptions = new List<IPrice>();

            if (_payment.HasBuyOption(EXPAND_PARK_FEE_BASEIDENTIFIER + expansionCount))
            {
                paymentOptions.Add(_payment.GetBuyOption(EXPAND_PARK_FEE_BASEIDENTIFIER + expansionCount));
            }

            var freeExpandOptionBaseId = EXPAND_PARK_FEE_BASEIDENTIFIER + expansionCount + "_free";

            if (_payment.HasBuyOption(freeExpandOptionBaseId))
            {
                paymentOptions.Add(_payment.GetBuyOption(freeExpandOptionBaseId));
            }

            if (paymentOptions.Count > 0)
            {
                // Perform Payment
                var req = new ExpandBuildingZoneRequest(_instanceManager.Own.ParkManager, _statistics, paymentOptions, direction, _payment.PaymentService);
                _payment.ExecuteRequest(req);
            }
        }

        private void OnParkResized(ParkResizeMessage message)
        {
            RemoveButtons();
            CreateExpansionButtons();
        }

        private void RemoveButtons()
        {
            foreach (var button in _expansionButtons)
            {
                // The click handler is removed before the button is destroyed. The list is then
                // replaced, so the next build starts empty.
                UIEventListener.Get(button).onClick -= OnExpand;
                NGUITools.Destroy(button);
            }
            _expansionButtons = new List<GameObject>();
        }      
    }
}
