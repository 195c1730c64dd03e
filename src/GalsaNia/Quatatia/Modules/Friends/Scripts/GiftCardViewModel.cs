/*
 * Shows a received gift card: setting Gift pushes its card into the card view and refreshes the
 * row. A null gift clears the card and hides the object. Otherwise the row shows the sender's name
 * and fills the tooltip.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class GiftCardViewModel : ViewModelBehavior
	{
		public UILabel Name;
		public CardViewModel CardVM;
		public ToolTip ToolTip;

		private FriendGift _gift;
		public FriendGift Gift
		{
			get { return _gift; }
			set
			{
				_gift = value;
				if (_gift != null)
				{
					CardVM.Card = _gift.Card;
				}
				else
				{
					CardVM.Card = null;
				}
				Refresh();
			}
		}

		protected virtual void Refresh()
		{
			if (CardVM != null)
			{
				CardVM.Selectable = false;
			}
			if (Gift == null)
			{
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			if (Name != null)
			{
				Name.gameObject.SetActive(true);
				Name.text = Gift.Username;
			}

			if (ToolTip != null)
			{
				// The tooltip is built from the sender's name and the card's translation.
				ToolTip.Text = Loca.Get("tt_friends_gift_card_received", "byUser", Gift.Username, "cardName", _gift.Card.Translation);
			}
		}
	}
}
