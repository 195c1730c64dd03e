/*
 * One slot in the friend list, redrawn whenever Friend is set. A null friend shows the empty
 * placeholder; otherwise the slot shows the friend's name, level and avatar. Whether trading is
 * possible controls the icon's opacity, the toggle's visibility, the base sprite and the inactive
 * marker.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeFriendViewModel : ViewModelBehavior
    {
        public GameObject Occupied;
        public GameObject Empty;

        public UILabel Name;
        public UILabel Level;
        public CardImage Avatar;
        public UISprite TradeIcon;
        public UISprite Base;
        public UISprite InactiveTradeIcon;

        public UIToggle Toggle;

        private IFriend _friend;
        /// <summary>
        /// The setter redraws at once, so for a non-null friend _cards must already be registered.
        /// </summary>
        public IFriend Friend { get { return _friend; } set { _friend = value; Refresh(); } }

        /// <summary>
        /// Selection state lives only in the toggle; there is no separate field.
        /// </summary>
        public bool Selected { get { return Toggle.value; } set { Toggle.value = value; } }

        private ICardManager _cards;
        
        protected override void registerServices()
        {
            base.registerServices();
            _cards = _serviceLocator.GetService<ICardManager>();
        }

        protected virtual void Refresh()
        {
            if (Friend == null)
            {
                Empty.gameObject.SetActive(true);
                Occupied.gameObject.SetActive(false);
                return;
            }

            Empty.gameObject.SetActive(false);
            Occupied.gameObject.SetActive(true);

            Name.text = Friend.Name;
            // The avatar is looked up as a card by the friend's AvatarId.
            Avatar.Card = _cards.GetCard(Friend.AvatarId);
            Level.text = Friend.Level.ToString();

            // A friend who cannot trade gets a half-transparent icon (alpha 0.5 instead of 1) and
            // no toggle, so they cannot be ticked. They also get the inactive base sprite and a
            // visible inactive marker.
            TradeIcon.alpha = Friend.TradingPossible ? 1 : 0.5f;
            Toggle.gameObject.SetActive(Friend.TradingPossible);

            Base.spriteName = Friend.TradingPossible ? "slot_base" : "slot_base_i";
            InactiveTradeIcon.gameObject.SetActive(!Friend.TradingPossible);
        }
    }
}
