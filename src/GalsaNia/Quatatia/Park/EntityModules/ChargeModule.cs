/*
 * Gives a chargeable object, such as an enclosure object, a recharge button in its context menu.
 * The button is enabled only when the charge count is exactly zero, and its tooltip shows either
 * the price from the shared fee buy option or a no-recharge-needed text. Clicking the enabled
 * button calls Charge on the wrapped object, while clicking the disabled button shows its tooltip
 * as a popup. RechargeByCard is the card-based path and spends one card.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public class ChargeModule : IGameEntityModule, IContextMenuButtonProvider
    {
        public static int InstanceCount = 0;
        
        private readonly IChargeable _chargeable;

        public ChargeModule(GameEntity entity, IChargeable chargeable)
        {
            this.Owner = entity;
            _chargeable = chargeable;
            InstanceCount++;
        }

        public GameEntity GetEntity()
        {
            return this.Owner;
        }

        public GameEntity Owner { get; set; }

        /// <summary>
        /// True when the charges are zero or below.
        /// </summary>
        public bool IsChargable
        {
            get
            {
                return _chargeable.Charges <= 0;
            }
        }

        public int Charges
        {
            get { return _chargeable.Charges; }
        }

        ~ChargeModule()
        {
            InstanceCount--;
        }

        public void RechargeByCard(ICard card)
        {
            _chargeable.ChargeByCard(card.Id);
            // Decrements the local card count after the card action has been queued, without
            // checking the count first.
            card.Count--;
        }
        
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            var payment = ServiceLocator.Instance.GetService<IPaymentManager>();
            // Uses the same buy option as EnclosureObjectDataProvider.Charge, so the displayed
            // price matches that request's buy option.
            var price = payment.GetBuyOption(EnclosureObjectDataProvider.RECHARGE_ENCLOSURE_OBJECT_FEE);
            yield return new ContextMenuButtonConfig("recharge",
                "b_recharge_n",
                OnRechargeClicked,
                _chargeable.Charges == 0,
                _chargeable.Charges != 0 ? Loca.Get("tt_context_menu_encobject_no_recharge_needed") : Loca.Get("tt_context_menu_encobject_recharge", new string[]{"amount", string.Empty + price.Price, "currency", Loca.Get("currency_"+ price.Currency.ToString().ToLower())}),
				true,
				-1,
                OnRechargeDisabledClicked);
        }

        private void OnRechargeDisabledClicked(ContextMenuButton b)
        {
            // The part after $extend: becomes the content, while the title is fixed. Example:
            // "Full$extend:Use it first" shows "Use it first", and text without the marker is
            // shown whole.
            var str = b.ToolTip.Text.Replace("$extend:", "#");
            var desc = str.Split(new char[] { '#' });

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(
                this,
                new NotificationConfig(typeof(StandardNotification),
                    new[] { new NotificationButton(Loca.Get("alert_button_ok")) },
                    new StandardNotificationData(){
                        Title = Loca.Get("popup_charge_enclosure_disabled_title"),
                        Content = desc.Length > 1 ? desc[1] : desc[0],
                        Icon = "icon_fill_object"}
                )
            ));
        }

        private void OnRechargeClicked(ContextMenuButton button)
        {
            _chargeable.Charge();
        }

		/// <summary>
		/// Returns null rather than an empty list, so this module adds no base buttons.
		/// </summary>
		public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
		{
			return null;
		}
	}
}
