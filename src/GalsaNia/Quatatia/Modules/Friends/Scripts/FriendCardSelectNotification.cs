/*
 * Shows a pick of three cards. ProcessData fills the labels and three card views, and any card
 * that carries CardPartInfo is shown as its RedeemCard. The first CardClicked moves the
 * SelectedCard view to the clicked spot and asks the manager to mark the notification fetched. Its
 * OnFetched callback then flips all three cards, plays a sound and an effect, dims the other two
 * and adds SelectedCard to the card manager. Update keeps the buttons hidden every frame until
 * SelectedCard's booster card is revealed, and _hasChosen blocks repeat picks until the next
 * ProcessData.
 */
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Sound;
using UnityEngine;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
	public class FriendCardSelectNotification : GalsaNia.Quatatia.Modules.Notifications.Scripts.BackendNotification<FriendCardSelectNotificationData>
	{
		public UILabel TitleLabel;
		public UILabel Content;
		public BoosterCardViewModel SelectedCard;
		public BoosterCardViewModel SecondCard;
		public BoosterCardViewModel ThirdCard;
		protected FriendCardSelectNotificationData _data;

		public UIWidget DarkOverlaySecondCard;
		public UIWidget DarkOverlayThirdCard;

		private ISoundManager _soundManager;
		private ICardManager _cardManager;
		private bool _hasChosen;

		protected override void registerServices()
		{
			base.registerServices();
			_soundManager = _serviceLocator.GetService<ISoundManager>();
			_cardManager = _serviceLocator.GetService<ICardManager>();
		}

		private void Update()
		{
			// A null BoosterCard counts as unrevealed. Once the card is revealed this only stops
			// calling HideButtons; the buttons are shown by ShowButtons in OnFetched.
			if ((SelectedCard.BoosterCard == null) || (!SelectedCard.BoosterCard.Revealed))
			{
				HideButtons();
			}
		}

		protected override void ProcessData(FriendCardSelectNotificationData data)
		{
			base.ProcessData(data);
			// Reset here so that a reused instance accepts a new pick.
			_hasChosen = false;
			_data = data;
			_onClose = _data.OnClose;
			TitleLabel.text = _data.Title;
			Content.text = _data.Content;
			// A shown card may differ from the data card. OnFetched still adds the untransformed
			// _data.SelectedCard.
			SelectedCard.Card = BuildDisplayableCard(_data.SelectedCard);
			SecondCard.Card = BuildDisplayableCard(_data.SecondCard);
			ThirdCard.Card = BuildDisplayableCard(_data.ThirdCard);
		}

		public void CardClicked(GameObject go)
		{
			if (_hasChosen)
			{
				return;
			}

			// This swaps world positions, not data. Wherever the player clicks, the SelectedCard
			// view lands there and the clicked view takes SelectedCard's old spot, so the chosen
			// spot always reveals the data's SelectedCard.
			if (go != SelectedCard.gameObject)
			{
				var go1pos = go.transform.position;
				go.transform.position = SelectedCard.transform.position;
				SelectedCard.transform.position = go1pos;
			}
			
			// The reveal waits for the fetched callback. _hasChosen is set right after the
			// request, so clicks made while waiting are ignored.
			SetFetched();
			_hasChosen = true;
		}

		protected override void SetFetched()
		{
			// No payload is sent; OnFetched runs as the completion callback.
			_manager.SetNotificationFetched(Id, null, OnFetched);
		}

		public void OnFetched()
		{
			_soundManager.PlaySound("card_turn_2_sound");

			TurnCard(SelectedCard);
			TurnCard(SecondCard);
			TurnCard(ThirdCard);

			// The delay equals SelectedCard's tween duration, so the flip effect is timed to the
			// card's rotation.
			_bus.Publish(new ShowEffectMessage(this, GalsaNia.Quatatia.Modules.Effects.EffectType.CardFlipEffect)
			{
				ScreenWorldPosition = SelectedCard.transform.position,
				Delay = SelectedCard.GetTweenDuration()
			});
			DarkOverlaySecondCard.gameObject.SetActive(true);
			DarkOverlayThirdCard.gameObject.SetActive(true);

			ShowButtons();
			// The full data card is added, not the RedeemCard shown in the view.
			_cardManager.AddCard(_data.SelectedCard);
		}

		private void TurnCard(BoosterCardViewModel card)
		{
			// Setting Revealed on SelectedCard also ends the per-frame HideButtons call in Update.
			card.BoosterCard.Revealed = true;
			card.PlayRevealRotation();
		}

		public override void Close()
		{
			InternalClose();
		}

		private ICard BuildDisplayableCard(ICard fullCard)
		{
			// A card with part info is displayed as its RedeemCard; every other card is shown as
			// is.
			if (fullCard.HasCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>())
			{
				return fullCard.GetCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>().RedeemCard;
			}
			return fullCard;
		}
	}
}
