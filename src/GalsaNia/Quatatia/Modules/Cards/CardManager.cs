/*
 * Keeps the client's card catalogue and the player's ownership data for it, and turns card-related
 * task definitions into tasks, shop navigation actions and task icons. Loading runs as a chain of
 * requests. RefreshCards sends the cached checksum. getAllCards_OnComplete then either reuses the
 * serialized cache or rebuilds the cards from the response through the registered CardInfoHandler
 * delegates. RefreshLibrary fetches ownership data, and getLibraryCards_OnComplete marks the
 * service initialized and publishes UserCardsReceivedMessage. Sells, releases, purchases and
 * unlocks arrive as service callbacks or bus messages and are merged into the same shared
 * _allCards list. The task methods read a string array in which index 1 names a card type or card
 * id and index 2 an id, category, rarity or type name.
 */
using UnityEngine;
using System;
using System.Linq;

using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Service;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using Trigger = GalsaNia.Quatatia.Modules.Tasks.Trigger;
using Progress = GalsaNia.Quatatia.Modules.Tasks.Progress;
using Factories = GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Modules.Cards
{
	public class CardManager : InitializableService, ICardManager, ITaskHandler
	{
        /// <summary>
        /// Base unlock price, set only when the getUnlockCardPrice request completes;
        /// CalcUnlockPriceForCard reads it and so needs that response to have arrived first.
        /// </summary>
        private IPrice UnlockCardPrice;

		private CardService 		   _cardService;
        /// <summary>
        /// Every known card; null until the first getAllCards response, replaced as a whole on each
        /// such response, while ownership callbacks change its entries in place.
        /// </summary>
        private List<ICard>            _allCards;
        private IBalanceProvider       _balanceProvider;
        private IStatistics            _statistics;
        private IGameConstants          _constants;
        /// <summary>
        /// This and _instanceManager are resolved lazily from the ServiceLocator by CreateTask and
        /// CreateTaskAction rather than passed to the constructor.
        /// </summary>
        private IFactoryManager 	    _factoryManager;
        private IInstanceManager        _instanceManager;

        /// <summary>
        // Holds all registered CardInfoHandler
        /// </summary>
        private List<CardInfoHandler> 			_handlers;

        /// <summary>
        /// Holds Card Cache
        /// </summary>
		private SerializeCache<List<VOCard>> _cache;
        /// <summary>
        /// Client-side cache under the same "cards" name; in this class only OnTutorialFinished
        /// reads it, through its SuccessfullyUsed flag.
        /// </summary>
        private InternalCache<List<VOCard>> _clientCache;
        private IUserLevelProvider _userLevel;


		public CardManager(CardService cardService, IMessageBus bus,
                           IBalanceProvider balanceProvider,
                           IStatistics statistics,
                           IGameConstants constants, IUserLevelProvider userLevel) : base(bus)
		{
			_cardService = cardService;
            _balanceProvider = balanceProvider;
            _statistics = statistics;
            _constants = constants;
            _userLevel = userLevel;

			// Persistent cache of the card value objects; RefreshCards reads its "allCards"
			// checksum and getAllCards_OnComplete rewrites that entry when the server sends a full
			// list.
			_cache = new SerializeCache<List<VOCard>>("cards");
			_clientCache = new InternalCache<List<VOCard>>("cards");		
		}

        #region implemented abstract members of InitializableService

        public override InitPriority Priority
        {
            get
            {
                return InitPriority.HIGH;
            }
        }

        protected override void InitializeSelf()
        {
			GalsaNia.Core.Utils.Logger.Log ("Init Cards", GalsaNia.Core.Utils.LogLevel.DEBUG);
			
			// Service callbacks are attached before any request is sent, so the responses to the
			// requests made at the end of this method are handled; every request shares onError.
			_cardService.getAllCards.OnComplete += getAllCards_OnComplete;
			_cardService.getAllCards.OnError += onError;
			
			_cardService.getLibraryCards.OnComplete += getLibraryCards_OnComplete;
			_cardService.getLibraryCards.OnError += onError;

            _cardService.sellCard.OnComplete += sellCard_OnComplete;
            _cardService.sellCard.OnError += onError;

			_cardService.releaseCard.OnComplete += releaseCard_OnComplete;
			_cardService.releaseCard.OnError += onError;

            _cardService.getUnlockCardPrice.OnComplete += getUnlockCardPrice_OnComplete;
            _cardService.getUnlockCardPrice.OnError += onError;

            // Bus subscriptions are handed to AddSubscribtionForCleanup instead of being removed
            // in DeInitializeSelf.
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<Payment.BuyCardResponse>>(OnCardBought));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<Payment.UnlockCardResponse>>(OnCardUnlocked));

            AddSubscribtionForCleanup(_bus.Subscribe<UserCardsUpdateRequired>(OnUserCardsUpdateRequired));

            // Registers this object as a task handler, whose CreateTask, CreateTaskAction and
            // CreateImageProvider build card-related tasks.
            _bus.Publish(new Modules.Tasks.Messages.RegisterTaskHandlerMessage(this));

            // Starts the load chain; initialization completes later in getLibraryCards_OnComplete
            // or onError, not when this method returns.
            RefreshCards();

            _cardService.GetUnlockCardPrice();
        }

        protected override void DeInitializeSelf()
        {
            // Detaches the same five OnComplete/OnError pairs that InitializeSelf attached.
            _cardService.getAllCards.OnComplete -= getAllCards_OnComplete;
            _cardService.getAllCards.OnError -= onError;

            _cardService.getLibraryCards.OnComplete -= getLibraryCards_OnComplete;
            _cardService.getLibraryCards.OnError -= onError;

            _cardService.sellCard.OnComplete -= sellCard_OnComplete;
            _cardService.sellCard.OnError -= onError;

            _cardService.releaseCard.OnComplete -= releaseCard_OnComplete;
            _cardService.releaseCard.OnError -= onError;

            _cardService.getUnlockCardPrice.OnComplete -= getUnlockCardPrice_OnComplete;
            _cardService.getUnlockCardPrice.OnError -= onError;
        }

        #endregion

        public void RefreshCards()
        {
            // The stored checksum lets the response report ChecksumMatches, in which case
            // getAllCards_OnComplete reads the cached list instead of response.Cards.
            var cacheChecksum = _cache.GetChecksum("allCards");
            _cardService.GetAllCards(cacheChecksum);
        }

        public IEnumerable<ICard> GetCards()
        {
            return _allCards;
        }

        public IEnumerable<ICard> GetUserCards()
        {
            // A card counts as the user's when at least one copy is owned or it was unlocked
            // manually, and cards carrying CardPartInfo are left out; e.g. Count 0 with
            // ManuallyUnlocked true is included. Where is deferred, so the result reflects
            // _allCards at enumeration time.
            return _allCards.Where(each => (each.Count > 0 || each.ManuallyUnlocked) && !each.HasCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>());
        }

        public IEnumerable<ICard> GetShopCards()
        {
            // Returns the same full list as GetCards; the rarity and category searches in
            // CreateTaskAction and CreateImageProvider run over it.
            return _allCards;
        }

        private void OnCardBought(PaymentSuccessMessage<Payment.BuyCardResponse> message)
        {
            // A purchase response without a NewCard leaves the card list untouched.
            if(message.Response.NewCard != null)
            {
                UpdateUserCard(message.Response.NewCard);
            }
        }

        private void OnCardUnlocked(PaymentSuccessMessage<Payment.UnlockCardResponse> message)
        {
            // The stored card with the same id is flagged and UserCardChangedMessage is published
            // by UnlockCard.
            UnlockCard(message.Response.Data.Card);
        }

        private void OnUserCardsUpdateRequired(UserCardsUpdateRequired message)
        {
            // Only the ownership data is reloaded, not the catalogue, so the existing _allCards
            // entries are updated in place.
            _cardService.GetLibraryCards();
        }

        public void UpdateUserCard(ICard card)
        {
            // Matches by Id and updates the stored instance, so anything holding that card object
            // sees the change; ids not in the list are ignored.
            var c = _allCards.Find(each => each.Id == card.Id);
            if (c != null)
            {
                c.Update(card);
            }
        }

        public void AddCardFromServer(ICard card)
        {
            // Money cards have no stored count here; they only trigger a balance refresh.
            if (card.type == CardType.Money)
            {
                _balanceProvider.RefreshBalance();
            }
            else
            {
                UpdateUserCard(card);
            }
        }

        public void AddCard(ICard card, int amount)
        {
            if (card.type == CardType.Money)
            {
                _balanceProvider.RefreshBalance();
            }
            else
            {
                // Expects the card to be present in _allCards, since c is used without a null
                // check.
                var c = _allCards.Find(each => each.Id == card.Id);

                // LastAction is stamped with Unix seconds when the first copy arrives or copies
                // are removed; e.g. Count 0 and amount 2 stamps it and sets Count 2, while Count 3
                // and amount 2 only adds.
                if (c.Count == 0 || amount < 0)
                {
                    var t = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1);
                    c.LastAction = (int)t.TotalSeconds;
                }

                c.Count = c.Count + amount;
            }
        }

        public ICard GetCard(int cardId)
        {
            return _allCards.Find(c => c.Id == cardId);
        }

        public void SellCard(ICard card)
        {
            // Only shows the sell popup; the request itself is sent from OnSellCard when its OK
            // button is pressed, with the card carried in SellCardNotificationData.
            _bus.Publish(new Notifications.Messages.ShowPopupMessage(this, typeof(Scripts.SellCardNotification), new Notifications.NotificationButton[]{
                new Notifications.NotificationButton(Services.Loca.Get("alert_button_ok"), OnSellCard)
            }, new SellCardNotificationData() { Card = card }));
        }

        public void SellCard(ICard card, int amount)
        {
            _cardService.SellCard(card, amount);
        }

        public void ReleaseCard(ICard card, int amount)
        {
            _cardService.ReleaseCard(card, amount);
        }

        private void OnSellCard(Notifications.INotification notification)
        {
            Scripts.SellCardNotification sellNotification = (object)notification as Scripts.SellCardNotification;

            // Non-animal cards are always sold; animals are sold only when SellToggle is on and
            // are otherwise released, which on success grants XP and updates the release
            // statistics.
            if (sellNotification.SellToggle.value || sellNotification.Card.type != CardType.Animal)
            {
                SellCard(sellNotification.Card, sellNotification.SellAmount);
            }
            else
            {
                ReleaseCard(sellNotification.Card, sellNotification.SellAmount);
            }
        }

        private void OnTutorialFinished(Modules.Tutorial.Messages.TutorialFinishedMessage msg)
        {
			// Only the Instance tutorial variant is handled.
			if(msg.Tutorial.Type != Tutorial.TutorialVariant.Instance)
				return;
			
            if(_clientCache.SuccessfullyUsed)
            {
                // Requests the card list with a null checksum instead of the cached one.
                _cardService.GetAllCards(null);
            }
        }

		/// <summary>
		/// Called on service error
		/// </summary>
		private void onError(GalsaNia.Core.WebServices.WebError error)
		{
            GalsaNia.Core.Utils.Logger.Log(error);
            // A failed request still sets IsInitializedSelf, as getLibraryCards_OnComplete does on
            // success, so initialization completes even without card data.
            base.IsInitializedSelf = true;
		}

        /// <summary>
        /// Registers the card info handler.
        /// </summary>
        /// <param name="handler">Handler.</param>
        public void RegisterCardInfoHandler(CardInfoHandler handler)
        {
            // The list is created on the first registration; getAllCards_OnComplete iterates it
            // when building cards from a full response, so handlers need to be registered before
            // that response arrives.
            if(_handlers == null)
            {
                _handlers = new List<CardInfoHandler>();
            }

			_handlers.Add(handler);
        }
		

		/// <summary>
		/// Handles the response of the servers all cards service.
		/// </summary>
		/// <param name="response">Response.</param>
		private void getAllCards_OnComplete(Modules.Cards.DataTransfer.GetAllCardsResponse response)
		{
            // A fresh list is built on every response, so earlier card objects and their ownership
            // data are dropped until the library callback fills them in again.
            _allCards = new List<ICard>();

			if (response.ChecksumMatches)
			{
                // The cache is okay let's use it!
				GalsaNia.Core.Utils.Logger.Log ("[Cache]Loaded cards from cache.", GalsaNia.Core.Utils.LogLevel.DEBUG);
				// The cached value objects already hold their card infos; SetCardsFromCache only
				// relinks each info to its card.
				var allCards = _cache.Read ("allCards", true).Data;

                SetCardsFromCache(allCards);
			} else {
				
				GalsaNia.Core.Utils.Logger.Log ("[Cache]No cards in cache or checksum doesnt match.", GalsaNia.Core.Utils.LogLevel.WARNING);
				var cards = response.Cards;
				var cardsToCheck = new List<VOCard>();

				foreach(VOCard vo in cards)
				{
                    var card = vo;

                    // Each handler is offered the card's CardInfoToken, and every non-null info it
                    // returns is linked back to the card and attached, so one card can collect
                    // infos from several handlers.
                    foreach (CardInfoHandler handler in _handlers)
                    {
                        ICardInfo cardInfo = handler(vo.CardInfoToken);

                        if (cardInfo != null)
                        {
                            cardInfo.Card = card;
                            card.AddCardInfo(cardInfo);
                        }
                    }

                    cardsToCheck.Add(card);
                    _allCards.Add(card);
				}

                // The built list is stored with the response checksum, which RefreshCards sends on
                // the next load.
                _cache.Write("allCards", cardsToCheck, response.Checksum);
			}

            // Put the card infos in.
            RefreshLibrary();
		}

        /// <summary>
        /// Refreshs the library.
        /// </summary>
        private void RefreshLibrary()
        {
            // Its response is handled by getLibraryCards_OnComplete, which completes
            // initialization and publishes UserCardsReceivedMessage.
            _cardService.GetLibraryCards();
        }

		/// <summary>
		/// Initializes the services internal cards.
		/// </summary>
		/// <param name="data">Data.</param>
		private void SetCardsFromCache(List<VOCard> data)
		{
            // Add all available card infos
            data.ForEach(c =>
            {
                // Points each info's Card back at the card that holds it, as the full-response
                // path does when attaching infos.
                c.GetCardInfos().ToList().ForEach(i =>
                {
                    i.Card = c;
                });
            });
			
			// The cached list itself becomes _allCards, so later updates change these same
			// objects.
			_allCards = data.Cast<ICard>().ToList();
		}

        /// <summary>
        /// Gets the library cards on complete
        /// </summary>
        /// <param name="response">Response.</param>
        private void getLibraryCards_OnComplete(Modules.Cards.DataTransfer.GetLibraryCardsResponse response)
        {
            // Ownership data is merged into the existing card objects; each library id is expected
            // to exist in _allCards.
            foreach (UserHasCardData card in response.Library)
            {
                var c = GetCard(card.id);
                c.UpdateUserHasCardInfos(card);
            }

			// Every card's ManuallyUnlocked flag is overwritten from UnlockedCards, so a card
			// missing from that list becomes locked again.
			_allCards.ForEach(c => c.ManuallyUnlocked = response.UnlockedCards.Contains(c.Id));

			// Initialization is flagged only once; later library refreshes only republish
			// UserCardsReceivedMessage.
			if(!IsInitialized) IsInitializedSelf = true;

			_bus.Publish(new UserCardsReceivedMessage(this));
		}

        private void sellCard_OnComplete(Modules.Cards.DataTransfer.SellCardResponse response)
        {
			// A failed sell changes nothing; a successful one applies the returned card and
			// refreshes the balance.
			if(response.Success)
			{
				UpdateUserCard(response.Card);
				_balanceProvider.RefreshBalance();
			}
        }

		private void releaseCard_OnComplete(Modules.Cards.DataTransfer.ReleaseCardResponse response)
		{
			if(response.Success)
			{
				// The released amount is computed before UpdateUserCard applies the response to
				// the stored card; e.g. a stored Count of 5 and a returned Count of 3 give 2,
				// which feeds both the stat message and the releases counter.
				var old = GetCard(response.Card.Id);
				var amount = old.Count - response.Card.Count;

				UpdateUserCard(response.Card);

                _bus.Publish(new GalsaNia.Quatatia.User.Messages.XpReceivedMessage(this, response.granted_xp));

				_bus.Publish(new UpdateStatActionMessage(this, "released", response.Card, amount));
				_statistics.IncrementStat("releases", amount);
			}
		}

        private void getUnlockCardPrice_OnComplete(VOPrice response)
        {
            UnlockCardPrice = response;
        }

        public IPrice CalcUnlockPriceForCard(ICard card)
        {
            // The three constants give the level span per step, the linear increase per step and
            // the exponent of the surcharge.
            float levelCap = _constants.GetNumber("unlock_shop_card_level_cap");
            float levelCapStep = _constants.GetNumber("unlock_shop_card_level_cap_linear_increase");
            float priceCurve = _constants.GetNumber("unlock_shop_card_level_cap_exponential_increase");
            // The current level is looked up through the ServiceLocator on each call.
            var currentLevel = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level;

            // Price is base + max(ceil((MinLevel - level) / levelCap) * levelCapStep, 1) ^
            // priceCurve, truncated to int. E.g. base 100, cap 5, step 2, curve 2, MinLevel 12 and
            // level 3 give ceil(9/5) = 2, 2 * 2 = 4, 4^2 = 16, so the price is 116. Once the level
            // reaches MinLevel the Max clamps to 1, so the price is base + 1.
            return new VOPrice(0, (int)(UnlockCardPrice.Price + Math.Pow(Math.Max(Math.Ceiling((card.Price.MinLevel - currentLevel) / levelCap) * levelCapStep, 1), priceCurve)), UnlockCardPrice.Currency, card.Price.MinLevel, 0, string.Empty);
        }

        public void UnlockCard(ICard newCard)
        {
            ICard card = GetCard(newCard.Id);
            // ManuallyUnlocked is set through reflection on the card's runtime type, which needs a
            // public setter there; the stored card is changed, not the one from the response.
            card.GetType().GetProperty("ManuallyUnlocked").GetSetMethod().Invoke(card, new object[] { true });
            // The two numeric arguments are zero because only the unlock flag changed.
            _bus.Publish(new Messages.UserCardChangedMessage(this, card, 0, 0));
        }

        public Tasks.ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            // Resolved on first use and kept for later calls, including those from
            // CreateImageProvider.
            if (_factoryManager == null)
            {
                _factoryManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IFactoryManager>();
            }
            if (_instanceManager == null)
            {
                _instanceManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>();
            }
            Tasks.ITask task = null;
            // The task type string selects the branch; a type or card type that matches no branch
            // leaves task null, and null is returned.
            if (taskType.Equals("build"))
            {
				// param[2] is parsed with int.Parse before the card type is checked, so every
				// "build" task needs a numeric id there.
				int cardId = int.Parse(param[2]);
                CardType cardType = CardUtils.ConvertToCardType(param[1]);
				if(cardType == CardType.Animal)
				{
					// Counting tasks get a progress object built on the own instance's entity
					// manager in addition to their trigger.
					task = new CountingTask(target, startCount, startProgress, new Progress.BuildAnimalProgress(_instanceManager.Own.EntityManager, cardId));
					task.AddTrigger(new Trigger.BuildAnimalTaskTrigger(_bus, cardId));
				}
				else if (cardType == CardType.Enclosure)
				{
					task = new CountingTask(target, startCount, startProgress, new Progress.BuildEnclosureProgress(_instanceManager.Own.EntityManager, cardId));
					task.AddTrigger(new Trigger.BuildEnclosureTaskTrigger(_bus, cardId));
				}
                else if (cardType == CardType.Decoration)
                {
					int cardIdValue;
					bool isCardIdInt = int.TryParse(param[2], out cardIdValue);
					if(isCardIdInt)
					{
						task = new Task(target, startCount, startProgress);
						task.AddTrigger (new Trigger.BuildDecorationTaskTrigger(_bus, cardIdValue, true));
					}
				}
            } else if (taskType.Equals("buildtype"))
            {
                CardType cardType = CardUtils.ConvertToCardType(param[1]);
                if(cardType == CardType.Building)
                {
					task = new Task(target, startCount, startProgress);
					task.AddTrigger (new Trigger.BuildBuildingTypeTaskTrigger(_bus, param[2], true));
                }
                else if (cardType == CardType.Decoration)
                {
					task = new Task(target, startCount, startProgress);
					task.AddTrigger (new Trigger.BuildDecorationTypeTaskTrigger(_bus, param[2], true));
				} else if (cardType == CardType.Enclosure_Object)
				{
					task = new Task(target, startCount, startProgress);
					task.AddTrigger (new Trigger.BuildEnclosureObjectTypeTrigger(_bus, param[2], true));
				} else if (cardType == CardType.Enclosure)
				{
					task = new Task(target, startCount, startProgress);
					task.AddTrigger (new Trigger.BuildEnclosureTypeTrigger(_bus, param[2], true));
				} else if (cardType == CardType.Animal)
				{
					task = new Task(target, startCount, startProgress);
					task.AddTrigger (new Trigger.BuildAnimalTypeTaskTrigger(_bus, param[2], true));
				} else {  //special locked cards
					task = new Task (target, startCount, startProgress);
					task.AddTrigger (new Trigger.BuildTypeTaskTrigger (_bus, cardType, (Core.Game.Entities.GameEntityType)param [2]));
				}
            } else if (taskType.Equals("buildcard"))
			{
				task = new Task(target, startCount, startProgress);
				// For "buildcard", param[1] holds the card id instead of a card type.
				task.AddTrigger (new Trigger.BuildCardTaskTrigger(_bus, int.Parse (param [1])));
			} else if (taskType.Equals("finishtype"))
			{
				CardType cardType = CardUtils.ConvertToCardType(param[1]);
				// Only building types produce a "finishtype" task.
				if(cardType == CardType.Building)
				{
					task = new Task(target, startCount, startProgress);
					task.AddTrigger (new Trigger.FinishBuildingTypeTaskTrigger(_bus, param[2]));
				}
			} else if (taskType.Equals("buildnew"))
			{
				CardType cardType = CardUtils.ConvertToCardType(param[1]);
                if (cardType == CardType.Animal)
                {
					int enclosureCategory;
					// A numeric param[2] is an enclosure category; anything else is read as a
					// rarity.
					bool isEnclosureCategoryInt = int.TryParse(param[2], out enclosureCategory);

					if(isEnclosureCategoryInt)
					{
						task = new CountingTask(target, startCount, startProgress, new Progress.BuildNewAnimalByCategoryProgress(_factoryManager, _instanceManager.Own.EntityManager, enclosureCategory));
						task.AddTrigger(new Trigger.BuildAnimalByEnclosureCategoryTaskTrigger(_bus, enclosureCategory));
					} else {
                        var rarity = CardUtils.ConvertToRarity(param[2]);

						task = new CountingTask(target, startCount, startProgress, new Progress.BuildNewAnimalByRarityProgress(_factoryManager, _instanceManager.Own.EntityManager, this, rarity));
                        task.AddTrigger(new Trigger.BuildAnimalByRarityTaskTrigger(_bus, rarity));
					}
                }
                else if (cardType == CardType.Enclosure)
                {
					int cardId = int.Parse(param[2]);
					task = new CountingTask(target, startCount, startProgress, new Progress.BuildNewEnclosureByCategoryProgress(_instanceManager.Own.EntityManager, cardId));
					task.AddTrigger(new Trigger.BuildEnclosureTaskTrigger(_bus, cardId));
                }
                else if (cardType == CardType.Decoration)
                {
					int cardId = int.Parse(param[2]);
					task = new CountingTask(target, startCount, startProgress, new Progress.BuildNewEntityByCardCategoryProgress(_instanceManager.Own.EntityManager, this, cardId, GameEntityTypeZoo.DECORATIONS));
					task.AddTrigger(new Trigger.BuildDecorationTaskTrigger(_bus, cardId, false));
                }
			} else if (taskType.Equals("buildnewtype"))
            {
                CardType cardType = CardUtils.ConvertToCardType(param[1]);
                if (cardType == CardType.Building)
                {
					task = new CountingTask(target, startCount, startProgress, new Progress.BuildNewBuildingProgress(_instanceManager.Own.EntityManager, param[2]));
					task.AddTrigger (new Trigger.BuildBuildingTypeTaskTrigger(_bus, param[2], false));
                }
                else if (cardType == CardType.Decoration)
                {
					task = new CountingTask(target, startCount, startProgress, new Progress.BuildNewDecorationProgress(_instanceManager.Own.EntityManager, param[2]));
                    task.AddTrigger(new Trigger.BuildDecorationTypeTaskTrigger(_bus, param[2], false));
                }
			}

			// Checked apart from the chain above, with param[1] as the animal type name.
			if(taskType.Equals("animalsinenclosure")) {
				task = new CountingTask(target, startCount, startProgress, new Progress.HaveAnimalsInEnclosureProgress(_instanceManager.Own.EntityManager, param[1]));
				task.AddTrigger (new Trigger.BuildAnimalTypeTaskTrigger(_bus, param[1], false));
			}

            return task;
        }

        public Tasks.Actions.ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            Navigate navigateAction = null;
            Tasks.Actions.ITaskAction action = null;

            if (_factoryManager == null)
            {
                _factoryManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IFactoryManager>();
            }
            if (_instanceManager == null)
            {
                _instanceManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>();
            }
            // Each task family opens the shop with a filter and a preselected card id; a type that
            // matches no branch leaves navigateAction null.
            if (taskType.Equals("build") || taskType.Equals("buildnew"))
            {
                CardType cardType = CardUtils.ConvertToCardType(param[1]);
                ShopWindowAction data = null;

				int filterCardCategory;
				// int.TryParse leaves filterCardCategory at 0 when it fails, so a rarity with no
				// matching shop card gives category 0 and CardId 0; e.g. "7" gives category 7 and
				// CardId 0.
				bool isFilterCardCategoryInt = int.TryParse(param[2], out filterCardCategory);

				int cardId = 0;
				if(!isFilterCardCategoryInt)
				{
                    var rarity = CardUtils.ConvertToRarity(param[2]);
					// The first shop card of that rarity supplies both the filter category and the
					// card to preselect.
					ICard card = GetShopCards().FirstOrDefault(each => each.rarity == rarity);

					if(card != null)
					{
						filterCardCategory = card.category;
						cardId = card.Id;
					}
				}

                data = new ShopWindowAction() { Filter = new CardFilter(cardType, filterCardCategory), CardId = cardId };
                navigateAction = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, data, true);
            } else if (taskType.Equals("buildtype") || taskType.Equals("finishtype") || taskType.Equals("buildnewtype"))
            {
                CardType cardType = CardUtils.ConvertToCardType(param[1]);

				int cardId = 0;
				VOParkObjectTemplate template = null;
				if(cardType == CardType.Building)
				{
					// Each card type matches its template on a different name field; with no
					// match, cardId stays 0 and the filter category falls back to 0 unless a card
					// with id 0 exists.
					template = _factoryManager.GetFactory<Factories.BuildingFactory>().Templates.GetTemplates().FirstOrDefault(each => each.building_type == param[2]);
				} else if(cardType == CardType.Decoration){
					template = _factoryManager.GetFactory<Factories.DecorationFactory>().Templates.GetTemplates().FirstOrDefault(each => each.decoration_type == param[2]);
				} else if(cardType == CardType.Enclosure_Object){
					template = _factoryManager.GetFactory<Factories.EnclosureObjectFactory>().Templates.GetTemplates().FirstOrDefault(each => each.enclosure_object_type == param[2]);
				} else if(cardType == CardType.Enclosure){
					template = _factoryManager.GetFactory<Factories.EnclosureFactory>().Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == param[2]);
				} else if(cardType == CardType.Animal)
				{
					template = _factoryManager.GetFactory<Factories.AnimalFactory>().Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == param[2]);
				}

				if(template != null)
				{
					cardId = template.card_id;
				}

				ICard card = GetCard(cardId);
                ShopWindowAction data = new ShopWindowAction() { Filter = new CardFilter(cardType, card != null ? card.category : 0), CardId = cardId };
				navigateAction = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, data, true);
            } else if (taskType.Equals("buildcard"))
			{
				// An unknown id still opens the shop, with CardType.Unknown, category 0 and CardId
				// 0.
				ICard card = GetCard(int.Parse(param[1]));
                ShopWindowAction data = new ShopWindowAction() { Filter = new CardFilter(card != null ? card.type : CardType.Unknown, card != null ? card.category : 0), CardId = card != null ? card.Id : 0 };
				navigateAction = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, data, true);
			}

			if(taskType.Equals("animalsinenclosure"))
			{
				Factories.AnimalFactory factory = _factoryManager.GetFactory<Factories.AnimalFactory> ();
				VOAnimalsTemplate template = factory.Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == param[1]);


				ICard card = template != null ? GetCard(template.card_id) : null;
				ShopWindowAction data = new ShopWindowAction() { Filter = new CardFilter(card != null ? card.type : CardType.Unknown, card != null ? card.category : 0), CardId = card != null ? card.Id : 0 };
				navigateAction = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, data, true);
            }

			// Only a built navigation is wrapped in a task action; otherwise the method returns
			// null.
			if(navigateAction != null)
			{
				action = new Tasks.Actions.NavigateTaskAction(navigateAction, _bus);
            }

            return action;
        }

        public void CreateImageProvider(Tasks.ITask iTask, string taskType, string[] param)
        {
			// The "animalsinenclosure" branch and the type branches use _factoryManager without
			// resolving it, so they rely on CreateTask or CreateTaskAction having run first.
			if (taskType.Equals("build") || taskType.Equals("buildnew"))
			{
				int filterCardCategory;
				bool isFilterCardCategoryInt = int.TryParse(param[2], out filterCardCategory);
				if(!isFilterCardCategoryInt)
				{
                    var rarity = CardUtils.ConvertToRarity(param[2]);
					var card = GetShopCards().FirstOrDefault(each => each.rarity == rarity);
					if(card !=null)
					{
						iTask.IconProvider = new Tasks.TaskIconProvider.TaskCardImageProvider(card.Id, this);
					}
				}else{
					CardType cardType = CardUtils.ConvertToCardType(param[1]);
					// Convert.ToInt32 re-parses param[2] for each candidate; the first shop card
					// with that type and category supplies the icon.
					var card = GetShopCards().FirstOrDefault(each => each.type == cardType && each.category == Convert.ToInt32(param[2]));
					if(card !=null)
						iTask.IconProvider = new Tasks.TaskIconProvider.TaskCardImageProvider(card.Id, this);
					else
					{
						// Without a matching card, animals, enclosures and decorations get fixed
						// icons; other card types leave IconProvider unchanged.
						switch(cardType)
						{
						case CardType.Animal: 
							iTask.IconProvider = new Tasks.TaskIconProvider.TaskIconImageProvider("species"); 
							break;
						case CardType.Enclosure: 
							iTask.IconProvider = new Tasks.TaskIconProvider.TaskIconImageProvider("enclosure"); 
							break;
						case CardType.Decoration: 
							iTask.IconProvider = new Tasks.TaskIconProvider.TaskIconImageProvider("flowers");  
							break;
						}
					}
				}
            } else if (taskType.Equals("buildtype") || taskType.Equals("finishtype") || taskType.Equals("buildnewtype"))
            {
                CardType cardType = CardUtils.ConvertToCardType(param[1]);
				// A name that matches no template yields card id 0 for the provider.
				iTask.IconProvider = new Tasks.TaskIconProvider.TaskCardImageProvider(GetCardIdByCardTypeAndName(cardType, param[2]), this);
            } else if (taskType.Equals("buildcard"))
			{
				iTask.IconProvider = new Tasks.TaskIconProvider.TaskCardImageProvider(int.Parse (param [1]), this);
			}
			
			if(taskType.Equals("animalsinenclosure"))
			{
				Factories.AnimalFactory factory = _factoryManager.GetFactory<Factories.AnimalFactory> ();
				VOAnimalsTemplate template = factory.Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == param[1]);

				if(template != null)
					iTask.IconProvider = new Tasks.TaskIconProvider.TaskCardImageProvider(template.card_id, this);
			}
        }

        /// <summary>
        /// Same template lookup as in CreateTaskAction, except that enclosure objects fall back to
        /// matching game_object_type when enclosure_object_type finds nothing; returns 0 when no
        /// template matches.
        /// </summary>
        private int GetCardIdByCardTypeAndName(CardType cardType, string name){
        	int cardId = 0;
        	VOParkObjectTemplate template = null;
            if (cardType == CardType.Building)
            {
                template = _factoryManager.GetFactory<Factories.BuildingFactory>().Templates.GetTemplates().FirstOrDefault(each => each.building_type == name);
            } else if(cardType == CardType.Decoration){
                template = _factoryManager.GetFactory<Factories.DecorationFactory>().Templates.GetTemplates().FirstOrDefault(each => each.decoration_type == name);
			} else if(cardType == CardType.Enclosure_Object){
                template = _factoryManager.GetFactory<Factories.EnclosureObjectFactory>().Templates.GetTemplates().FirstOrDefault(each => each.enclosure_object_type == name);
				if(template == null)
				{
                    template = _factoryManager.GetFactory<Factories.EnclosureObjectFactory>().Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == name);
				}
			} else if(cardType == CardType.Enclosure){
                template = _factoryManager.GetFactory<Factories.EnclosureFactory>().Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == name);
			} else if(cardType == CardType.Animal)
			{
                template = _factoryManager.GetFactory<Factories.AnimalFactory>().Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == name);
			}
			
			if(template != null)
			{
				cardId = template.card_id;
			}
			return cardId;
        }
    }
}
