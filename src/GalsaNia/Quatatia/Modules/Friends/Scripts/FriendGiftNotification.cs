/*
 * Lets the player pick one card to give from a swipe list. ProcessData fills the labels, clears
 * any earlier choice, hides the buttons and binds _data.Cards to the list through a provider that
 * is created once and reused. Clicking a slot reads the CardViewModel from its Binder, stores that
 * card and closes. SetFetched sends the chosen card id to the manager only if a card was picked.
 */
using System.Collections.Generic;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
	public class FriendGiftNotification : BackendNotification<FriendGiftNotificationData>
	{
		public UILabel ContentLabel;
		public UILabel TitleLabel;
		public ICard SelectedCard { get; private set; }

		public SwipeListConfig CardViewConfig;
		private SwipeListContentProvider<CardViewModel, ICard> _cardProvider;
		protected FriendGiftNotificationData _data;

		protected override void ProcessData(FriendGiftNotificationData data)
		{
			base.ProcessData(data);
			_data = data;
			_onClose = _data.OnClose;
			TitleLabel.text = _data.Title;
			ContentLabel.text = _data.Content;
			// Cleared so that closing without a pick sends nothing from SetFetched.
			SelectedCard = null;
			HideButtons();

			RefreshSlots();
		}

		public void OnCardSelected(GameObject go)
		{
			IViewModel vm = go.GetComponent<Binder>().GetViewModel();
			var card = vm as CardViewModel;
            SelectedCard = card.Card;
		    Close();
		}

		protected override void SetFetched()
		{
			// If no card was picked, SetNotificationFetched is not called at all.
			if (SelectedCard != null)
			{
				var dict = new Dictionary<string, object>();
				// The payload key "card" carries the picked card's Id.
				dict.Add("card", SelectedCard.Id);
				_manager.SetNotificationFetched(Id ,dict);
			}
		}

		private void RefreshSlots()
		{
			// The provider is built on first use only; later calls just push new data into it.
			if (_cardProvider == null)
			{
				_cardProvider = new SwipeListContentProvider<CardViewModel, ICard>(CardViewConfig)
				{
					UpdateDelegate = UpdateSlot,
					ResetDelegate = ResetSlot
				};
			}

			_cardProvider.UpdateData(_data.Cards);
			CardViewConfig.UpdateDataProvider(_cardProvider);
		}

		private void UpdateSlot(CardViewModel vm, ICard card, int index)
		{
			// The toggle is reset so that a recycled slot does not keep an earlier selection
			// state.
			vm.Card = card;
            vm.Toggle.value = false;
			vm.gameObject.SetActive(true);
		}

		private void ResetSlot(CardViewModel vm, int index)
		{
			// Slots without data are cleared and hidden.
			vm.Card = null;
			vm.Toggle.value = false;
			vm.gameObject.SetActive(false);
		}
	}
}
