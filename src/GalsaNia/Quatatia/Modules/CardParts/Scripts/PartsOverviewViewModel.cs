/*
 * Drives the card-parts screen. Init subscribes to payment, redeem, failure, trade and waiting
 * messages, builds a paged swipe list over the user's part cards and shows them all. ShowCards
 * filters the cached parts by the current rarity filter and sorts them by completion ratio before
 * feeding the pager, and it can jump to a page or to a given card and select it. Selection by tap,
 * page change or refresh sets SelectedCard and then CheckButtonsEnabled, which enables the redeem,
 * complete and trade buttons from the selected card's count and part info. Redeem and complete
 * disable their button until a response message arrives, and the success handlers then rebuild the
 * list.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
	public class PartsOverviewViewModel : ViewModelBehavior
	{
		public OffersOverviewViewModel OffersOverview;
		public GameObject PartsOverviewContainer;
		public UIButton CompleteButton;
		public ToolTip CompleteButtonToolTip;
		public UIButton RedeemButton;
		public ToolTip RedeemButtonToolTip;
		public UIButton TradeButton;
		public TradeCardViewModel SelectedCard;
		public UIToggle ToggleAll;
		public UIPlayAnimation CardAnimation;
		public ParticleSystem Effect;
		public UILabel AdvisorTitle;
		public UILabel AdvisorContent;
		public UILabel WindowTitle;
		public UISprite RedeemWaitingForResponse;
		public UISprite CompleteWaitingForResponse;
		public SwipeListConfig SwipeListConfig;
		/// <summary>
		/// Pages the part cards. UpdateCard and ResetCard bind or clear each page's
		/// CardPartDetailViewModel.
		/// </summary>
		private SwipeListContentProvider<CardPartDetailViewModel, ICard> _pageContentProvider;
		private ICardPartManager _partManager;
		/// <summary>
		/// Snapshot of the user's part cards, read in Init and OnCardRedeemed. ShowCards filters
		/// and sorts only this snapshot.
		/// </summary>
		private IEnumerable<ICard> _allUserParts;
		/// <summary>
		/// Null means no rarity filter. The completion and redeem handlers check it to take either
		/// the unfiltered path or the filtered one.
		/// </summary>
		private CardRarityFilterComponent _currentFilter;
		private ILocalization _loca;
		private ISettingsManager _settings;
		protected override void registerServices()
		{
			base.registerServices();
			this._partManager = this._serviceLocator.GetService<ICardPartManager>();
			this._loca = this._serviceLocator.GetService<ILocalization>();
			this._settings = this._serviceLocator.GetService<ISettingsManager>();
		}
		protected override void Init()
		{
			base.Init();
			base.AddSubscribtionForCleanup(this._bus.Subscribe<PaymentSuccessMessage<CompleteCardPartsResponse>>(new Action<PaymentSuccessMessage<CompleteCardPartsResponse>>(this.OnCardCompleted)));
			base.AddSubscribtionForCleanup(this._bus.Subscribe<GalsaNia.Quatatia.Modules.CardParts.Messages.CardRedeemedMessage>(new Action<GalsaNia.Quatatia.Modules.CardParts.Messages.CardRedeemedMessage>(this.OnCardRedeemed)));
			base.AddSubscribtionForCleanup(this._bus.Subscribe<GalsaNia.Quatatia.Modules.CardParts.Messages.CardPartPurchaseFailedMessage>(new Action<GalsaNia.Quatatia.Modules.CardParts.Messages.CardPartPurchaseFailedMessage>(this.OnPurchaseFailed)));
			base.AddSubscribtionForCleanup(this._bus.Subscribe<TradeOfferAcceptedMessage>(new Action<TradeOfferAcceptedMessage>(this.OnOfferAccepted)));
			base.AddSubscribtionForCleanup(this._bus.Subscribe<PaymentSuccessMessage<AcceptTradeOfferResponse>>(new Action<PaymentSuccessMessage<AcceptTradeOfferResponse>>(this.OnTradeSuccess)));
			base.AddSubscribtionForCleanup(this._bus.Subscribe<GalsaNia.Quatatia.Modules.CardParts.Messages.ToggleWaitingForResponseMessage>(new Action<GalsaNia.Quatatia.Modules.CardParts.Messages.ToggleWaitingForResponseMessage>(this.OnToggleWaitingForResponse)));
			// The provider is built only once, so a repeated Init reuses it and does not attach
			// OnPageChanged a second time.
			if (this._pageContentProvider == null)
			{
				this._pageContentProvider = new SwipeListContentProvider<CardPartDetailViewModel, ICard>(this.SwipeListConfig)
				{
					UpdateDelegate = new SwipeListContentProvider<CardPartDetailViewModel, ICard>.UpdateViewModel(this.UpdateCard),
					ResetDelegate = new SwipeListContentProvider<CardPartDetailViewModel, ICard>.ResetViewModel(this.ResetCard)
				};
				this._pageContentProvider.OnSubsetChanged += new EventHandler(this.OnPageChanged);
			}
			// Read before ShowAllCardParts, because ShowCards iterates this snapshot.
			this._allUserParts = this._partManager.GetUserCardParts();
			this.CompleteWaitingForResponse.gameObject.SetActive(false);
			this.RedeemWaitingForResponse.gameObject.SetActive(false);
			this.ShowAllCardParts();
		}
		private void OnPurchaseFailed(GalsaNia.Quatatia.Modules.CardParts.Messages.CardPartPurchaseFailedMessage m)
		{
			this.HideWaitingForResponseGOs();
			this.CheckButtonsEnabled();
			// Hiding the spinners and rechecking the buttons lets a button that was disabled by
			// CompleteCard or RedeemCard come back from the current selection. The parts are then
			// requested again.
			this._partManager.RetrieveCardParts();
		}
		private void OnToggleWaitingForResponse(GalsaNia.Quatatia.Modules.CardParts.Messages.ToggleWaitingForResponseMessage msg)
		{
			// The buttons are rechecked first, so a button disabled while waiting is re-enabled
			// from the selection, whichever way the spinners go.
			this.CheckButtonsEnabled();
			if (msg.ShowElements)
			{
				this.ShowWaitingForResponseGOs(msg);
			}
			else
			{
				this.HideWaitingForResponseGOs();
			}
		}
		private void HideWaitingForResponseGOs()
		{
			this.RedeemWaitingForResponse.gameObject.SetActive(false);
			this.CompleteWaitingForResponse.gameObject.SetActive(false);
		}
		private void ShowWaitingForResponseGOs(GalsaNia.Quatatia.Modules.CardParts.Messages.ToggleWaitingForResponseMessage msg)
		{
			// A null ElementType shows both spinners. "redeem" or "complete" shows only its own,
			// and any other string shows none.
			if (msg.ElementType == "redeem" || msg.ElementType == null)
			{
				this.RedeemWaitingForResponse.gameObject.SetActive(true);
			}
			if (msg.ElementType == "complete" || msg.ElementType == null)
			{
				this.CompleteWaitingForResponse.gameObject.SetActive(true);
			}
		}
		protected override void LateInit()
		{
			base.LateInit();
			// Set after Init has already shown the unfiltered list.
			this.ToggleAll.value = true;
		}
		/// <summary>
		/// Orders cards by owned count over needed parts, highest first, because b's ratio is
		/// compared against a's. For example, 3 of 4 (0.75) sorts before 1 of 2 (0.5).
		/// </summary>
		private int SortByCount(ICard a, ICard b)
		{
			CardPartInfo cardPartInfo = a.GetCardInfo<CardPartInfo>();
			CardPartInfo cardPartInfo2 = b.GetCardInfo<CardPartInfo>();
			float ratioA = (float)a.Count / (float)cardPartInfo.parts;
			return ((float)b.Count / (float)cardPartInfo2.parts).CompareTo(ratioA);
		}
		private void UpdateCard(CardPartDetailViewModel vm, ICard data, int index)
		{
			vm.Card = data;
		}
		private void ResetCard(CardPartDetailViewModel vm, int index)
		{
			vm.Card = null;
		}
		public void Show()
		{
			base.gameObject.SetActive(true);
		}
		public void Hide()
		{
			base.gameObject.SetActive(false);
		}
		/// <summary>
		/// The button stays disabled until a completion, failure or waiting message makes
		/// CheckButtonsEnabled run again.
		/// </summary>
		public void CompleteCard()
		{
			this.CompleteButton.isEnabled = false;
			this._partManager.CompleteCard(this.SelectedCard.Card);
		}
		public void RedeemCard()
		{
			this.RedeemButton.isEnabled = false;
			// Redeeming passes only the card's Id, while CompleteCard passes the whole card.
			this._partManager.RedeemCard(this.SelectedCard.Card.Id);
		}
		public void ShowOffers()
		{
			this.OffersOverview.gameObject.SetActive(true);
			this.PartsOverviewContainer.SetActive(false);
			this.AdvisorTitle.text = this._loca.GetString("trade_offer_headline");
			this.AdvisorContent.text = this._loca.GetString("trade_offer_advisor_content2");
			this.WindowTitle.text = this._loca.GetString("trade_offer_headline");
		}
		public void ShowAllCardParts()
		{
			this.ShowAllCardParts_(null, -1);
		}
		/// <summary>
		/// A page of -1 makes ShowCards skip the page jump. The filter is cleared here, while
		/// FilterCards keeps it.
		/// </summary>
		private void ShowAllCardParts_(ICard card, int page = -1)
		{
			this._currentFilter = null;
			this.ShowCards(card, page);
		}
		private void FilterCards(ICard findCard, int page = -1)
		{
			this.ShowCards(findCard, page);
		}
		public void FilterByCardRarityComponent(CardRarityFilterComponent rarity)
		{
			this._currentFilter = rarity;
			this.ShowCards(null, -1);
		}
		/// <summary>
		/// Set just before JumpToItem, so FindCardPart, passed as the search predicate, has an Id
		/// to compare against.
		/// </summary>
		private ICard _findCard;
		private void ShowCards(ICard card, int page)
		{
			this.PartsOverviewContainer.SetActive(true);
			this.OffersOverview.gameObject.SetActive(false);
			List<ICard> list = new List<ICard>();
			if (this._currentFilter != null)
			{
				foreach (ICard current in this._allUserParts)
				{
					CardRarity? cardRarity = current.rarity;
					// A card whose rarity is null never matches a filter.
					if (cardRarity.GetValueOrDefault() == this._currentFilter.CardRarity && cardRarity.HasValue)
					{
						list.Add(current);
					}
				}
			}
			else
			{
				list = this._allUserParts.ToList<ICard>();
			}
			// Sorting after filtering puts each page in completion-ratio order.
			list.Sort(new Comparison<ICard>(this.SortByCount));
			this._pageContentProvider.UpdateData(list);
			this.SwipeListConfig.UpdateDataProvider(this._pageContentProvider);
			// When both a page and a card are given, the card jump runs after the page jump.
			if (page >= 0)
			{
				this._pageContentProvider.JumpToPage(page);
			}
			// A card whose Count is zero is neither searched for nor selected.
			if (card != null && card.Count != 0)
			{
				this._findCard = card;
				// SelectCard runs only when JumpToItem returns non-null, that is, when the card
				// was found in the new data.
				if (this._pageContentProvider.JumpToItem(new SwipeListContentProvider<CardPartDetailViewModel, ICard>.FindData(this.FindCardPart)) != null)
				{
					this.SelectCard(card);
				}
			}
			// An empty list clears the selection so every button is disabled. Otherwise the
			// previous selection is left as it was.
			if (list.Count == 0)
			{
				this.SelectedCard.Card = null;
				this.CheckButtonsEnabled();
			}
			this.AdvisorTitle.text = this._loca.GetString("trade_parts_overview_advisor_headline");
			this.AdvisorContent.text = this._loca.GetString("trade_parts_overview_advisor_content");
			this.WindowTitle.text = this._loca.GetString("trade_parts_overview_headline");
		}
		public bool FindCardPart(ICard vm)
		{
			// Reads _findCard, so it only works after ShowCards has set that field.
			return vm.Id == this._findCard.Id;
		}
		public void CardPartSelected(GameObject go)
		{
			// Expects the tapped object to carry a Binder whose view model is a
			// CardPartDetailViewModel.
			IViewModel viewModel = go.GetComponent<Binder>().GetViewModel();
			CardPartDetailViewModel cardPartDetailViewModel = viewModel as CardPartDetailViewModel;
			this.SelectedCard.Card = cardPartDetailViewModel.Card;
			cardPartDetailViewModel.Selected = true;
			this.CheckButtonsEnabled();
		}
		private void CheckButtonsEnabled()
		{
			// With no selected card, cardPartInfo is null, so redeem and complete are disabled and
			// trade is disabled too.
			CardPartInfo cardPartInfo = (this.SelectedCard.Card != null) ? this.SelectedCard.Card.GetCardInfo<CardPartInfo>() : null;
			// Redeem needs at least the full part count. For example, with parts 4, a count of 4
			// or 5 enables it.
			if (cardPartInfo != null && this.SelectedCard.Card.Count >= cardPartInfo.parts)
			{
				this.RedeemButton.isEnabled = true;
				if (this.RedeemButtonToolTip != null)
				{
					this.RedeemButtonToolTip.Text = Loca.Get("tt_trade_parts_overview_button_redeem");
				}
			}
			else
			{
				this.RedeemButton.isEnabled = false;
				if (this.RedeemButtonToolTip != null)
				{
					this.RedeemButtonToolTip.Text = Loca.Get("tt_trade_parts_overview_button_redeem_disabled");
				}
			}
			// Complete needs fewer than the full parts but at least min_parts. With parts 4 and
			// min_parts 3, a count of 3 enables complete, 4 enables redeem instead, and 2 enables
			// neither. Without min_parts, complete stays disabled.
			if (cardPartInfo != null && this.SelectedCard.Card.Count < cardPartInfo.parts && cardPartInfo.min_parts.HasValue && this.SelectedCard.Card.Count >= cardPartInfo.min_parts.Value)
			{
				this.CompleteButton.isEnabled = true;
				if (this.CompleteButtonToolTip != null)
				{
					this.CompleteButtonToolTip.Text = Loca.Get("tt_trade_parts_overview_button_complete");
				}
			}
			else
			{
				this.CompleteButton.isEnabled = false;
				if (this.CompleteButtonToolTip != null && cardPartInfo != null)
				{
					// If min_parts is null, concatenating it with string.Empty gives an empty
					// minParts value.
					this.CompleteButtonToolTip.Text = Loca.Get("tt_trade_parts_overview_button_complete_min_parts", new string[]
					{
						"minParts",
						string.Empty + cardPartInfo.min_parts
					});
				}
			}
			// Trade is enabled only when the selected card's in_trade flag is true.
			this.TradeButton.isEnabled = ((this.SelectedCard.Card != null) ? this.SelectedCard.Card.in_trade : false);
		}
		private IEnumerator WaitAndSelectCard(ICard data)
		{
			// The selection waits until the end of the frame, after which SelectCard reads the
			// current page's components.
			yield return new WaitForEndOfFrame();
			this.SelectCard(data);
		}
		private void SelectCard(ICard data)
		{
			IEnumerable<CardPartDetailViewModel> componentsForCurrentPage = this._pageContentProvider.GetComponentsForCurrentPage();
			foreach (CardPartDetailViewModel current in componentsForCurrentPage)
			{
				// Matches by Id. Only a match changes SelectedCard; without one, the old selection
				// stays but the buttons are still rechecked.
				if (current.Card.Id == data.Id)
				{
					current.Selected = true;
					this.SelectedCard.Card = data;
					break;
				}
			}
			this.CheckButtonsEnabled();
		}
		/// <summary>
		/// Keeps the selection when the selected card is on the new page. Otherwise it selects the
		/// page's first card after a frame. An empty page changes nothing.
		/// </summary>
		private void OnPageChanged(object sender, EventArgs e)
		{
			IEnumerable<ICard> subset = this._pageContentProvider.GetSubset(this._pageContentProvider.CurrentPageIndex);
			if (subset.Count<ICard>() <= 0)
			{
				return;
			}
			foreach (ICard current in subset)
			{
				if (this.SelectedCard.Card != null && current.Id == this.SelectedCard.Card.Id)
				{
					return;
				}
			}
			base.StartCoroutine(this.WaitAndSelectCard(subset.First<ICard>()));
		}
		private void OnCardCompleted(PaymentSuccessMessage<CompleteCardPartsResponse> response)
		{
			if (this._currentFilter == null)
			{
				// Passing the selected card re-shows the list and reselects that card if its count
				// is still above zero.
				this.ShowAllCardParts_(this.SelectedCard.Card, -1);
			}
			else
			{
				this.FilterCards(this.SelectedCard.Card, -1);
			}
			this.CompleteWaitingForResponse.gameObject.SetActive(false);
			this.CheckButtonsEnabled();
		}
		private void OnCardRedeemed(GalsaNia.Quatatia.Modules.CardParts.Messages.CardRedeemedMessage message)
		{
			// Parts are re-read because redeeming changes them. The list stays on the current page
			// instead of jumping to a card.
			this._allUserParts = this._partManager.GetUserCardParts();
			if (this._currentFilter == null)
			{
				this.ShowAllCardParts_(null, this._pageContentProvider.CurrentPageIndex);
			}
			else
			{
				this.FilterCards(null, this._pageContentProvider.CurrentPageIndex);
			}
			this.PlayCardAnimation();
			this.RedeemWaitingForResponse.gameObject.SetActive(false);
			this.CheckButtonsEnabled();
		}
		private void OnOfferAccepted(TradeOfferAcceptedMessage m)
		{
			// Both trade handlers only ask the manager to fetch parts again; _allUserParts is not
			// re-read here.
			this._partManager.RetrieveCardParts();
		}
		private void OnTradeSuccess(PaymentSuccessMessage<AcceptTradeOfferResponse> m)
		{
			this._partManager.RetrieveCardParts();
		}
		private void PlayCardAnimation()
		{
			this.CardAnimation.Play(true, false);
		}
		public void OnCardBoughtAnimationDone()
		{
			// Plays the particle effect. No code here calls it.
			this.Effect.Play();
		}
	}
}
