/*
 * Drives the booster screen, which has two panels. In the selection panel each booster quality is
 * either opened from stock or bought. In the game panel the player reveals eight cards, buys extra
 * tries and redeems the cards. Init subscribes to bus messages and asks the manager to check for
 * an open booster; the window then switches to Selection on BoostersReceivedMessage or to Game on
 * BoosterOpenedMessage. Button handlers only send requests to the booster or payment manager, and
 * the screen changes when the matching message arrives. _boosterGameData, _cardBought and
 * _buyingAnotherTry are shared by the click and message handlers and decide which buttons and
 * advisor texts are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Messages;
using GalsaNia.Core.UI;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Booster.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
  public class BoosterWindow : BaseWindow
  {
    /// <summary>
    /// Fixed number of card slots and list rows; CARD_AMOUNT / 2 = 4 is the threshold the advisor
    /// texts test against.
    /// </summary>
    private const int CARD_AMOUNT = 8;

    public GameObject BoosterSelection;
    public GameObject BoosterGame;

    public UILabel BronzeLabel;
    public UILabel SilverLabel;
    public UILabel GoldLabel;

    /// <summary>
    /// Price per quality, rebuilt on each BoostersReceivedMessage; a quality with no stock must
    /// have an entry here, or the indexer in BoosterClicked and UpdateSelectionButtons throws.
    /// </summary>
    private Dictionary<BoosterQuality, VOBoosterPrice> _prices;
    /// <summary>
    /// Unopened booster count per quality, summed by AddBooster; a missing key counts as zero.
    /// </summary>
    private Dictionary<BoosterQuality, int> _qualityAvailable;

    public UITable CardList;
    public UITable Cards;

    public GameObject CardListPrefab;
    public GameObject CardPrefab;

    public UIButton RevealRandom;
    public UIButton RedeemCards;
    public UIButton BuyAnotherTry;

    /// <summary>
    /// Cached in OnAwake from the button's children and used for the try price text.
    /// </summary>
    private UILabel BuyAnotherTryLabel;

    /// <summary>
    /// Created on the first opening and reused for later boosters.
    /// </summary>
    private BoosterListEntryViewModel[] _listViewModels;
    private BoosterCardViewModel[] _cardViewModels;

    /// <summary>
    /// Set after a try is bought; hides the random-reveal button until the next booster is opened.
    /// </summary>
    private bool _cardBought;
    /// <summary>
    /// Blocks a second BuyAnotherTryRequest while one is pending; cleared when the try is bought,
    /// the payment is canceled or a new booster opens.
    /// </summary>
    private bool _buyingAnotherTry;
    private IBoosterGameData _boosterGameData;

    private IBoosterManager _manager;
    private ILocalization _loca;
    private IPaymentManager _paymentManager;
    private BoosterPaymentService _paymentService;
    private ISoundManager _soundManager;

    public UILabel AdvisorTitle;
    public UILabel AdvisorText;

    public override void OnAwake()
    {
      base.OnAwake();
      // The true argument includes inactive children, so the label is found even while the button
      // is hidden; First throws if the button has no UILabel.
      BuyAnotherTryLabel = BuyAnotherTry.gameObject.GetComponentsInChildren<UILabel>(true).First();
    }

    protected override void registerServices()
    {
      base.registerServices();
      _manager = _serviceLocator.GetService<IBoosterManager>();
      _paymentManager = _serviceLocator.GetService<IPaymentManager>();
      _paymentService = _serviceLocator.GetService<BoosterPaymentService>();
      _loca = _serviceLocator.GetService<ILocalization>();
      _soundManager = _serviceLocator.GetService<ISoundManager>();
    }

    protected override void Init()
    {
      base.Init();
      // Subscriptions are made before RefreshBooster so that a reply published to the bus for the
      // check reaches these handlers.
      AddSubscribtionForCleanup(_bus.Subscribe<BoosterOpenedMessage>(OnBoosterOpened));
      AddSubscribtionForCleanup(_bus.Subscribe<BoostersReceivedMessage>(OnBoostersReceived));
      AddSubscribtionForCleanup(_bus.Subscribe<CardRevealedMessage>(OnCardRevealed));
      AddSubscribtionForCleanup(_bus.Subscribe<BoosterTryBoughtMessage>(OnBoosterTryBought));
      _bus.Subscribe<PaymentCanceledMessage>(PaymentCanceled);
      AddSubscribtionForCleanup(_bus.Subscribe<BoosterClosedMessage>(OnBoosterClosed));
      AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyBoosterResponse>>(OnBoosterBought));

      // Both panels stay hidden until the manager answers with either boosters to choose from or
      // an already open booster.
      SetCurrentState(BoosterWindowState.Default);
      RefreshBooster();
    }

    private void RefreshBooster()
    {
      _manager.CheckForOpenBooster();
    }

    private void BoosterClicked(BoosterQuality quality)
    {
      // Opens from stock when at least one booster of the quality is owned; otherwise starts a
      // purchase at that quality's price, with a quality-specific identifier string.
      if (_qualityAvailable.ContainsKey(quality) && _qualityAvailable[quality] != 0)
      {
        _manager.OpenBooster((int) quality);
      }
      else
      {
        var id = "";
        switch (quality)
        {
          case BoosterQuality.Bronze:
            id = "b_bronze_n";
            break;
          case BoosterQuality.Silver:
            id = "b_silver_n";
            break;
          case BoosterQuality.Gold:
            id = "b_gold_n";
            break;
          default:
            id = string.Empty;
            break;
        }

        var buyBoosterRequest = new BuyBoosterRequest(_prices[quality], _paymentService, id);
        _paymentManager.ExecuteRequest(buyBoosterRequest);
      }
    }

    public void BronzeClicked()
    {
      BoosterClicked(BoosterQuality.Bronze);
    }

    public void SilverClicked()
    {
      BoosterClicked(BoosterQuality.Silver);
    }

    public void GoldClicked()
    {
      BoosterClicked(BoosterQuality.Gold);
    }

    public void BoosterCardClicked(GameObject go)
    {
      var model = go.GetComponent<Binder>().GetViewModel() as BoosterCardViewModel;
      // Ignores cards already face up or mid-animation, so one card cannot trigger two reveals.
      if (model.BoosterCard.Revealed || model.Revealing)
        return;

      // Free reveals are used first; once they are gone, clicking a face-down card while cards
      // remain buys a try for that slot.
      if (_boosterGameData.RevealsLeft > 0)
      {
        _manager.RevealCard(model.SlotId);
      }
      else if (_boosterGameData.CardsLeft > 0)
      {
        BuyBoosterTry(model.SlotId);
      }
    }

    public void RevealRandomCards()
    {
      if (_boosterGameData.RevealsLeft > 0)
      {
        _manager.RevealRandomCards(_boosterGameData.BoosterId);
      }
    }

    public void BuyTry()
    {
      // -1 is passed as the slot id when the try is bought from the button rather than from a
      // card.
      BuyBoosterTry(-1);
    }

    public void RedeemBoosterCards()
    {
      // Redeeming is only sent once every free reveal is used.
      if (_boosterGameData.RevealsLeft == 0)
      {
        _manager.RedeemCards(_boosterGameData.BoosterId);
      }
    }

    private void BuyBoosterTry(int slotId)
    {
      if (_buyingAnotherTry)
        return;
      // Tries can only be bought after all free reveals are spent; the flag is set before the
      // request, so repeated clicks during payment do nothing.
      if (_boosterGameData.RevealsLeft == 0)
      {
        _buyingAnotherTry = true;
        var buyBoosterRequest =  new BuyAnotherTryRequest(_boosterGameData.BoosterId, _boosterGameData.RevealPrice, slotId, _paymentService);
        _paymentManager.ExecuteRequest(buyBoosterRequest);
      }
    }

    private void SetCurrentState(BoosterWindowState state)
    {
      switch (state)
      {
        case BoosterWindowState.Default:
          BoosterSelection.SetActive(false);
          BoosterGame.SetActive(false);
          break;
        case BoosterWindowState.Selection:
          BoosterSelection.SetActive(true);
          BoosterGame.SetActive(false);
          break;
        case BoosterWindowState.Game:
          BoosterGame.SetActive(true);
          BoosterSelection.SetActive(false);
          break;
      }
    }

    private void CreateCardList(IBoosterGameData data)
    {
      // Rows are instantiated under CardList only on the first opening; later boosters just rebind
      // them.
      if (_listViewModels == null)
      {
        _listViewModels = new BoosterListEntryViewModel[CARD_AMOUNT];

        for (int i = 0; i < CARD_AMOUNT; i++)
        {
          var go = NGUITools.AddChild(CardList.gameObject, CardListPrefab);
          _listViewModels[i] = go.GetComponent<BoosterListEntryViewModel>();
        }
      }

      // Rows beyond data.Names.Count get a null entry and names past the eighth are ignored; for
      // example, 6 names fill rows 0–5 and clear rows 6 and 7.
      for (int i = 0; i < CARD_AMOUNT; i++)
      {
        if (i < data.Names.Count)
        {
          _listViewModels[i].Entry = data.Names[i];
        }
        else
        {
          _listViewModels[i].Entry = null;
        }
      }
    }

    private void CreateCards(IBoosterGameData data)
    {
      // Cards are sorted by Id, so slot i receives the i-th smallest Id whatever order the data
      // lists them in.
      var orderedCards = data.Cards.OrderBy(b => b.Id).ToList();
      if (_cardViewModels == null)
      {
        _cardViewModels = new BoosterCardViewModel[CARD_AMOUNT];

        for (int i = 0; i < CARD_AMOUNT; i++)
        {
          var go = NGUITools.AddChild(Cards.gameObject, CardPrefab);
          var cardViewModel = go.GetComponent<BoosterCardViewModel>();
          // SlotId is set once at creation; it is the index sent to RevealCard and the key used to
          // find the view model in OnCardRevealed.
          cardViewModel.SlotId = i;
          _cardViewModels[i] = cardViewModel;
        }
      }

      for (int i = 0; i < CARD_AMOUNT; i++)
      {
        if (i < orderedCards.Count)
        {
          _cardViewModels[i].BoosterCard = orderedCards[i];
        }
        else
        {
          _cardViewModels[i].BoosterCard = null;
        }
      }
    }

    private void UpdateButtonsAndAdvisor()
    {
      if (BuyAnotherTry != null)
      {
        // The try button shows only when no free reveals remain but face-down cards do.
        BuyAnotherTry.gameObject.SetActive(_boosterGameData.RevealsLeft == 0 && _boosterGameData.CardsLeft > 0);
        if (_boosterGameData.RevealPrice != null)
        {
          BuyAnotherTryLabel.text = _loca.GetString("booster_window_premium_buy", 
                                                    "price", "" + _boosterGameData.RevealPrice.Price,
                                                    "currency", _loca.GetString(_boosterGameData.RevealPrice.GetCurrencyLocaKey()));
        }
      }

      if (RevealRandom != null)
      {
        // Random reveal is hidden after a bought try, even if reveals remain.
        RevealRandom.gameObject.SetActive(!_cardBought && _boosterGameData.RevealsLeft > 0);
      }

      if (RedeemCards != null)
      {
        RedeemCards.gameObject.SetActive(_boosterGameData.RevealsLeft == 0);
      }

      // Advisor text depends on how many cards are still face down, with branches checked in order
      // against CARD_AMOUNT / 2 = 4. With 8 left the booster counts as freshly opened. With more
      // than 4 but not 8 left, the revealing text shows RevealsLeft: 6 left with 2 reveals shows
      // 2. With 4 or fewer left and reveals remaining, the bought-try text shows. Exactly 4 left
      // and fewer than 4 left, both with no reveals, each have their own text. If no branch
      // matches, the previous text stays.
      if (_boosterGameData.CardsLeft == CARD_AMOUNT)
      {
        AdvisorTitle.text = Loca.Get("booster_packs_opened_advisor_headline");
        AdvisorText.text = Loca.Get("booster_packs_opened_advisor_content");
      }
      else if (_boosterGameData.CardsLeft > CARD_AMOUNT / 2)
      {
        AdvisorTitle.text = Loca.Get("booster_packs_revealing_advisor_headline", "left", _boosterGameData.RevealsLeft + "");
        AdvisorText.text = Loca.Get("booster_packs_revealing_advisor_content", "left", _boosterGameData.RevealsLeft + "");
      }
      else if (_boosterGameData.CardsLeft <= CARD_AMOUNT / 2 && _boosterGameData.RevealsLeft > 0)
      {
        AdvisorTitle.text = Loca.Get("booster_packs_reveal_bought_advisor_headline");
        AdvisorText.text = Loca.Get("booster_packs_reveal_bought_advisor_content");
      }
      else if (_boosterGameData.CardsLeft == CARD_AMOUNT / 2 && _boosterGameData.RevealsLeft == 0)
      {
        AdvisorTitle.text = Loca.Get("booster_packs_four_revealed_advisor_headline");
        AdvisorText.text = Loca.Get("booster_packs_four_revealed_advisor_content");
      }
      else if (_boosterGameData.CardsLeft < CARD_AMOUNT / 2 && _boosterGameData.RevealsLeft == 0)
      {
        AdvisorTitle.text = Loca.Get("booster_packs_bought_revealed_advisor_headline");
        AdvisorText.text = Loca.Get("booster_packs_bought_revealed_advisor_content");
      }
    }

    private void OnBoosterOpened(BoosterOpenedMessage msg)
    {
      // Resets the per-booster flags so try state from the previous booster does not carry over.
      _boosterGameData = msg.BoosterGameData;
      _cardBought = false;
      _buyingAnotherTry = false;
      CreateCardList(msg.BoosterGameData);
      CreateCards(msg.BoosterGameData);
      _soundManager.PlaySound("cards_place_sound");
      SetCurrentState(BoosterWindowState.Game);
      UpdateButtonsAndAdvisor();
    }

    private void OnBoostersReceived(BoostersReceivedMessage msg)
    {
      // Both dictionaries are rebuilt from scratch, so qualities missing from the message count as
      // zero stock; a duplicate quality in Prices makes Dictionary.Add throw.
      _qualityAvailable = new Dictionary<BoosterQuality, int>();
      foreach (var booster in msg.Boosters)
      {
        AddBooster(booster);
      }

      _prices = new Dictionary<BoosterQuality, VOBoosterPrice>();
      foreach (var price in msg.Prices)
      {
        _prices.Add(price.Quality, price);
      }
      UpdateSelectionButtons();
      SetCurrentState(BoosterWindowState.Selection);
    }

    private void UpdateSelectionButtons()
    {
      // Each button shows the open text with the count when stock exists, else the buy text with
      // price and localized currency.
      int count = _qualityAvailable.ContainsKey(BoosterQuality.Bronze) ? _qualityAvailable[BoosterQuality.Bronze] : 0;
      if (count != 0)
      {
        BronzeLabel.text = _loca.GetString("booster_button_open") + " (" + count + ")";
      }
      else
      {
        var price = _prices[BoosterQuality.Bronze];
        BronzeLabel.text = _loca.GetString("booster_button_buy",
                                           "amount", "" + price.Price,
                                           "currency", _loca.GetString(price.GetCurrencyLocaKey()));
      }

      count = _qualityAvailable.ContainsKey(BoosterQuality.Silver) ? _qualityAvailable[BoosterQuality.Silver] : 0;
      if (count != 0)
      {
        SilverLabel.text = _loca.GetString("booster_button_open") + " (" + count + ")";
      }
      else
      {
        var price = _prices[BoosterQuality.Silver];
        SilverLabel.text = _loca.GetString("booster_button_buy",
                                           "amount", "" + price.Price,
                                           "currency", _loca.GetString(price.GetCurrencyLocaKey()));
      }

      count = _qualityAvailable.ContainsKey(BoosterQuality.Gold) ? _qualityAvailable[BoosterQuality.Gold] : 0;
      if (count != 0)
      {
        GoldLabel.text = _loca.GetString("booster_button_open") + " (" + count + ")";
      }
      else
      {
        var price = _prices[BoosterQuality.Gold];
        GoldLabel.text = _loca.GetString("booster_button_buy",
                                         "amount", "" + price.Price,
                                         "currency", _loca.GetString(price.GetCurrencyLocaKey()));
      }
    }

    private void AddBooster(VOBooster booster)
    {
      // Counts for the same quality are summed, so entries of 1 and 2 give 3.
      if (_qualityAvailable.ContainsKey(booster.Quality))
      {
        _qualityAvailable[booster.Quality] += booster.Count;
      }
      else
      {
        _qualityAvailable.Add(booster.Quality, booster.Count);
      }
    }

    private void OnCardRevealed(CardRevealedMessage msg)
    {
      BoosterCardViewModel cardViewModel = null;
      // A chosen card is found by slot; a random reveal is matched by card Id, falling back to the
      // first face-down card; First throws if nothing matches.
      if (!msg.RandomCard)
      {
        cardViewModel = _cardViewModels.First(b => b.SlotId == msg.SlotId);
      }
      else if (msg.Card != null && _cardViewModels != null)
      {
        cardViewModel = _cardViewModels.FirstOrDefault(b => b.Card.Id == msg.Card.Id);
        if (cardViewModel == null)
        {
          cardViewModel = _cardViewModels.First(b => !b.IsRevealed());
        }
      }
      else
      {
        cardViewModel = _cardViewModels.First(b => !b.IsRevealed());
      }

      if (cardViewModel != null)
      {
        cardViewModel.PlayRevealRotation();
        cardViewModel.BoosterCard = msg.Card;
        _soundManager.PlaySound("card_turn_2_sound");

        // The flip effect is placed at the card's position and delayed by its tween duration so it
        // follows the rotation.
        _bus.Publish(new ShowEffectMessage(this, EffectType.CardFlipEffect)
        {
          ScreenWorldPosition = cardViewModel.transform.position,
          Delay = cardViewModel.GetTweenDuration()
        });
      }

      // Only a list row with the same card Id that is not yet revealed is taken, so a card
      // appearing twice marks one row per reveal.
      var cardList = msg.Card == null ? null : _listViewModels.FirstOrDefault(e => e != null && e.Entry != null && e.Entry.CardId == msg.Card.Id && !e.Entry.Revealed);
      if (cardList != null)
      {
        cardList.Entry.Revealed = true;
        cardList.Revealed();
      }

      UpdateButtonsAndAdvisor();
    }

    private void OnBoosterTryBought(BoosterTryBoughtMessage msg)
    {
      // A bought try unblocks further purchases and hides random reveal.
      _cardBought = true;
      _buyingAnotherTry = false;
      UpdateButtonsAndAdvisor();
    }

    private void PaymentCanceled(PaymentCanceledMessage msg)
    {
      _buyingAnotherTry = false;
    }

    private void OnBoosterClosed(BoosterClosedMessage msg)
    {
      // The redeem effect receives the card view models before their animations are stopped and
      // the window is closed.
      _bus.Publish(new ShowBoosterRedeemEffectMessage(this, _cardViewModels, msg.Cards));
      foreach (var c in _cardViewModels)
      {
        c.StopAllAnimations();
      }

      OnCloseClicked();
    }

    private void OnBoosterBought(PaymentSuccessMessage<BuyBoosterResponse> msg)
    {
      // A purchased booster goes into stock and the labels are refreshed; the panel state is not
      // changed.
      AddBooster(msg.Response.Data.Booster);
      UpdateSelectionButtons();
    }
  }
}
