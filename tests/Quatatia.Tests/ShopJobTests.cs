/*
 * Drives the shop, library, card unlock, breeding, employee, booster and bank flows through the
 * game's own windows and payment requests, and checks that the client and game.Server end up in
 * the same state. Each test boots a Game, optionally seeding server state first through OnServer.
 * It then builds a window component on an inactive GameObject, assigns the widgets that window
 * reads, and activates it so its activation code finds every reference set. Player actions call
 * the window's click handlers and confirm popups through Game.Click, while RunUntil pumps the game
 * until a condition holds. Most tests close by comparing client balances and card counts with
 * game.Server.State.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Booster.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Requests;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests
{
    /// <summary>
    /// Shop, library, unlock, breeding, employees, boosters and the bank, through the game's own payment requests
    /// against the stand-in server.
    /// </summary>
    public class ShopJobTests
    {
        /// <summary>
        /// Starts the game and also waits for what arrives after the start: the player's library, the employee slots
        /// and the park's enclosure.
        /// </summary>
        private static Game Boot(System.Action<GameServer.GameState> prepare = null)
        {
            // The seeding callback is registered before Started, so the library, entities or
            // achievements it changes are already in place when the client starts talking to the
            // server.
            var game = new Game();
            if (prepare != null) game.OnServer(prepare);
            game.Started();
            // Waits for three conditions together: card 101 has a positive count, at least one
            // employee slot exists, and an enclosure entity is present. If RunUntil gives up
            // first, the assertion message is every error the game collected, one per line.
            Assert.True(game.RunUntil(() => game.Service<ICardManager>().GetCard(101).Count > 0
                && game.Service<IEmployeeManager>().GetEmployeeSlots().Any()
                && game.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Any()), string.Join("\n", game.Errors));
            return game;
        }

        /// <summary>
        /// The client's view of the player's money. Tests compare it with game.Server.State.Balance
        /// and Premium to show that both sides agree after a purchase.
        /// </summary>
        private static IBalance Balance(Game game) => game.Service<IBalanceProvider>().Balance;

        /// <summary>
        /// The ShopWindow with the widgets it reads (its scene is not written); the card list has no pages to draw into,
        /// so the window selects the first card of a list itself.
        /// </summary>
        internal static ShopWindow OpenShop(ShopWindowAction action = null)
        {
            var window = new GameObject("shop");
            window.SetActive(false);
            var shop = window.AddComponent<ShopWindow>();
            window.AddComponent<GalsaNia.Quatatia.Modules.Tutorial.Scripts.TutorialProvider>();
            shop.ButtonBuy = Game.Widget<UIButton>("buy", window.transform);
            shop.ButtonPlace = Game.Widget<UIButton>("place", window.transform);
            shop.ButtonSell = Game.Widget<UIButton>("sell", window.transform);
            shop.ButtonUnlock = Game.Widget<UIButton>("unlock", window.transform);
            shop.CardBoughtAnimation = Game.Widget<UIPlayAnimation>("bought", window.transform);
            shop.CardSelection = Game.Widget<CardViewModel>("selection", window.transform).gameObject;
            shop.DotPager = Game.Widget<GalsaNia.Quatatia.Helper.SwipeListPager>("dots", window.transform);
            shop.TextPager = Game.Widget<GalsaNia.Quatatia.Helper.SwipeListPager>("text", window.transform);
            shop.PreselectableTabs = Game.Widget<UIWidget>("tabs", window.transform);
            shop.ProgressBar = Game.Widget<GalsaNia.Scripts.ViewModels.ProgressBarWithText>("progress", window.transform);
            // The progress bar needs its bar, text and foreground set, because the tests read
            // ProgressText.text, in the form collected/total such as "2/3".
            shop.ProgressBar.Bar = Game.Widget<UIProgressBar>("bar", window.transform);
            shop.ProgressBar.ProgressText = Game.Widget<UILabel>("progress text", window.transform);
            shop.ProgressBar.Foreground = new GameObject("foreground");
            shop.LibraryFilters = Game.Widget<GalsaNia.Quatatia.Modules.Cards.Scripts.CardFilterList>("filters", window.transform);
            // An empty toggle array gives the library filter list no options, while its field
            // still holds an array.
            shop.LibraryFilters.FilterOptions = new UIToggle[0];
            // The list object is never activated, so its SwipeListConfig only carries settings for
            // the window to read, with six items per page.
            var list = new GameObject("list");
            list.SetActive(false);
            shop.SwipeListConfig = list.AddComponent<GalsaNia.Quatatia.Helper.SwipeListConfig>();
            shop.SwipeListConfig.ItemsPerPage = 6;
            // as Navigator hands the window the action of its Navigate message
            shop.SetWindowAction(action);
            // Activation runs ShopWindow's startup with every widget and the window action already
            // in place.
            window.SetActive(true);
            return shop;
        }

        [Fact]
        public void BrowsingTheShopAndLibraryAndBuyingForCoinsAndPremium()
        {
            using var game = Boot();
            var cards = game.Service<ICardManager>();
            var popups = game.Popups();
            var lion = cards.GetCard(101);
            var keeper = cards.GetCard(701);

            // the shop opens on the animals: lion, zebra, tiger; two of them collected
            var shop = OpenShop();
            var selection = shop.CardSelection.GetComponent<CardViewModel>();
            // The window selects a card of its list on its own; the lion, card 101, is the one it
            // starts on.
            Assert.True(game.RunUntil(() => selection.Card != null), string.Join("\n", game.Errors));
            Assert.Same(lion, selection.Card);
            Assert.Equal("2/3", shop.ProgressBar.ProgressText.text);
            Assert.True(shop.ButtonBuy.isEnabled);

            // coins: one lion
            shop.OnBuyClicked(null);
            Assert.False(shop.ButtonBuy.isEnabled);
            Assert.True(game.RunUntil(() => lion.Count == 3), string.Join("\n", game.Errors));
            Assert.True(shop.ButtonBuy.isEnabled);

            // premium: the keeper is picked in the card list, two of them in the amount popup
            Select(shop, keeper);
            shop.OnBuyClicked(null);
            var amount = new GameObject("amount").AddComponent<BuyCardNotification>();
            amount.Amount = 2;
            Game.Click(popups.Last(), 0, amount);
            Assert.True(game.RunUntil(() => keeper.Count == 2), string.Join("\n", game.Errors));

            // the library lists the owned cards, the keeper among them, all collected
            shop.ShowUserLibraryCards();
            var owned = cards.GetUserCards().Count(each => each.Count != 0);
            Assert.Equal(owned + "/" + owned, shop.ProgressBar.ProgressText.text);
            Assert.Contains(keeper, cards.GetUserCards().Where(each => each.Count != 0));

            // One lion for coins took 5000 down to 4500, and the two keepers together took 10
            // premium, 50 down to 40. The server's numbers match the client's.
            Assert.Equal(5000 - 500, Balance(game).GetBalance(Currency.Default));
            Assert.Equal(50 - 10, Balance(game).GetBalance(Currency.Premium));
            Assert.Equal(4500, game.Server.State.Balance);
            Assert.Equal(40, game.Server.State.Premium);
            // The server's library agrees with the client: three lions and two keepers.
            Assert.Equal(3, game.Server.State.CountOf(101));
            Assert.Equal(2, game.Server.State.CountOf(701));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void ATabWhoseFilterSharesFlagsWithTheShownOneListsItsOwnCards()
        {
            using var game = Boot();
            var shop = OpenShop();
            Assert.True(game.RunUntil(() => shop.CardSelection.GetComponent<CardViewModel>().Card != null), string.Join("\n", game.Errors));
            Assert.Equal("2/3", shop.ProgressBar.ProgressText.text);

            // the tab of the grass animals and enclosures, its filter built from its inspector values
            var tab = new GameObject("tab");
            tab.SetActive(false);
            var config = tab.AddComponent<CardConfigurationComponent>();
            config.CardTypes = new[] { CardType.Animal, CardType.Enclosure };
            config.AnimalsEncCategories = new[] { CardAnimalsEnclosuresCategory.Grass };
            tab.SetActive(true);
            // This filter overlaps the animal tab already shown. The new total of 4 (three animals
            // plus the savanna enclosure) shows that the list was rebuilt for it rather than kept.
            // EndsWith leaves the collected count unchecked.
            shop.OnFilterCardsByConfigurationComponent(config);

            // the savanna enclosure joins the three animals
            Assert.EndsWith("/4", shop.ProgressBar.ProgressText.text);
            Assert.Empty(game.Errors);
        }

        /// <summary>The player clicks a card of the shop's list.</summary>
        private static void Select(ShopWindow shop, ICard card)
        {
            // A list item is named after the card and parented under the shop. It gets a toggle
            // and its card, as the window reads both from the clicked item.
            var item = Game.Widget<CardViewModel>(card.name, shop.transform);
            item.Toggle = item.gameObject.AddComponent<UIToggle>();
            item.Card = card;
            // OnCardSelected takes a GameObject, so the item's object is passed, carrying a Binder
            // added for the handler.
            shop.OnCardSelected(item.gameObject.AddComponent<GalsaNia.Core.DataBinding.Binder>().gameObject);
        }

        [Fact]
        public void UnlockingALevelLockedCardMakesItBuyable()
        {
            using var game = Boot();
            var cards = game.Service<ICardManager>();
            var popups = game.Popups();
            var tiger = cards.GetCard(801);
            var shop = OpenShop();
            var selection = shop.CardSelection.GetComponent<CardViewModel>();
            Assert.True(game.RunUntil(() => selection.Card != null), string.Join("\n", game.Errors));

            // the tiger needs level 8, the player has 3: it may be unlocked for premium
            Select(shop, tiger);
            // A level-locked card that may be unlocked shows an enabled unlock button and hides
            // the buy button.
            Assert.True(selection.Locked && selection.MayUnlock);
            Assert.True(shop.ButtonUnlock.gameObject.activeSelf && shop.ButtonUnlock.isEnabled);
            Assert.False(shop.ButtonBuy.gameObject.activeSelf);
            // The price is read before unlocking, so the premium deducted can be checked against
            // it afterward.
            var price = cards.CalcUnlockPriceForCard(tiger);
            shop.OnUnlockClicked(null);
            // Confirms the unlock popup that OnUnlockClicked opened.
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => tiger.ManuallyUnlocked), string.Join("\n", game.Errors));
            Assert.False(selection.Locked);
            Assert.True(shop.ButtonBuy.gameObject.activeSelf);
            // The server records card 801 as unlocked and takes the unlock price from premium, and
            // the client's premium balance matches it.
            Assert.Contains(801, game.Server.State.Unlocked);
            Assert.Equal(50 - price.Price, game.Server.State.Premium);
            Assert.Equal(50 - price.Price, Balance(game).GetBalance(Currency.Premium));

            // the server now sells it below its level too
            shop.OnBuyClicked(null);
            var amount = new GameObject("amount").AddComponent<BuyCardNotification>();
            amount.Amount = 1;
            Game.Click(popups.Last(), 0, amount);
            // The purchase goes through although the player is still below level 8, which the last
            // test shows the server otherwise refuses.
            Assert.True(game.RunUntil(() => tiger.Count == 1), string.Join("\n", game.Errors));
            Assert.Equal(1, game.Server.State.CountOf(801));
            // Premium falls by the unlock price and then by 20 more for one tiger.
            Assert.Equal(50 - price.Price - 20, game.Server.State.Premium);
            Assert.Empty(game.Errors);
        }

        /// <summary>
        /// The BreedingWindow with the widgets it reads: the slot list, and the animal list as one page of a wrapping
        /// list; it opens as Navigator opens it, with the action of the Navigate the player's click sent.
        /// </summary>
        private static BreedingWindow OpenBreeding(Game game, Navigate navigate)
        {
            // Built inactive for the same reason as the shop: BreedingWindow's startup must find
            // its widgets already assigned.
            var window = new GameObject("breeding");
            window.SetActive(false);
            var breeding = window.AddComponent<BreedingWindow>();
            breeding.BreedingOverview = Game.Widget<UIWidget>("overview", window.transform);
            breeding.BreedingSelection = Game.Widget<UIWidget>("selection", window.transform);
            breeding.SelectedOverviewSlot = Game.Widget<BreedingSelection>("selected slot", window.transform);
            breeding.SelectedAnimal = Game.Widget<CardViewModel>("selected animal", window.transform);
            breeding.BreedButton = Game.Widget<UIButton>("breed", window.transform);
            breeding.SlotsList = Game.Widget<UIGrid>("slots", window.transform);
            // The slot prefab carries an empty, a locked and an occupied state widget, plus a
            // toggle and a Binder, for the window to instantiate one per breeding slot.
            var slot = Game.Widget<BreedingSlotViewModel>("slot");
            slot.Empty = Game.Widget<UIWidget>("empty", slot.transform);
            slot.Locked = Game.Widget<UIWidget>("locked", slot.transform);
            slot.Occupied = Game.Widget<UIWidget>("occupied", slot.transform);
            slot.Toggle = slot.gameObject.AddComponent<UIToggle>();
            slot.gameObject.AddComponent<GalsaNia.Core.DataBinding.Binder>();
            breeding.SlotPrefab = slot.gameObject;
            // The animal list is a scroll view with a pages child holding a UICenterOnChild and a
            // single UITable page, driven by an UpdatableWrapContent that the SwipeListConfig
            // names as its content wrapper.
            var list = new GameObject("animals");
            list.AddComponent<UIPanel>();
            list.AddComponent<UIScrollView>();
            var pages = Game.Widget<UICenterOnChild>("pages", list.transform).gameObject;
            Game.Widget<UITable>("page", pages.transform);
            var wrap = pages.AddComponent<GalsaNia.Quatatia.Helper.UpdatableWrapContent>();
            breeding.SwipeListConfig = list.AddComponent<GalsaNia.Quatatia.Helper.SwipeListConfig>();
            breeding.SwipeListConfig.ItemsPerPage = 6;
            breeding.SwipeListConfig.ContentWrapper = wrap;
            // The animal prefab is instantiated into the pages, six per page.
            var animal = Game.Widget<BreedingSelectionSlotViewModel>("animal");
            animal.Toggle = animal.gameObject.AddComponent<UIToggle>();
            breeding.SwipeListConfig.Prefab = animal.gameObject;
            // The wrap content finds its UICenterOnChild only after it has run in the game loop,
            // so the window is opened once that reference is set.
            Assert.True(game.RunUntil(() => wrap.CenterOnChild != null), "the list did not start");
            // The window action comes from the Navigate that the enclosure's breed button
            // published, as Navigator would hand it over.
            breeding.SetWindowAction(navigate.WindowAction);
            window.SetActive(true);
            return breeding;
        }

        [Fact]
        public void BreedingStartsTakesFodderUnlocksASlotAndEndsWithABaby()
        {
            // a lioness joins the lion and the park has a breeding station; with fodder the lion breeds surely (and no
            // visitors' achievement pays coins meanwhile); two lion babies were bred in earlier sessions
            using var game = Boot(state =>
            {
                // Template 1's breeding_prob is raised on the server before start, for the couple
                // formed below.
                state.GetTemplate("animals", 1).Extra["breeding_prob"] = 50;
                state.UserAchievements.Clear();
                // Two earlier breeds are recorded under ("breed", 3), so the baby bred here should
                // bring the count to 3.
                state.AnimalActions[("breed", 3)] = 2;
                // Lea is a deep copy of Leo's extra data with gender and name changed, so editing
                // it leaves Leo untouched. She is placed one tile below Leo in his enclosure, so
                // the two make a couple.
                var leo = state.Park.Entities.First(each => each.Kind == "animals");
                var lea = (JObject)leo.Extra.DeepClone();
                lea["gender"] = "female";
                lea["name"] = "Lea";
                state.Park.Entities.Add(new GameServer.Entity { Id = state.NextId(), Kind = "animals", TemplateId = 1, X = leo.X, Y = leo.Y + 1, EnclosureId = leo.EnclosureId, Extra = lea });
                // A building of template 4 with all its timers and stocks at zero gives the park
                // the breeding station required by ParkData.CanBreed.
                state.Park.Entities.Add(new GameServer.Entity
                {
                    Id = state.NextId(), Kind = "buildings", TemplateId = 4, X = 70, Y = 80,
                    Extra = new JObject { ["completion_delta_time"] = 0, ["next_acc_delta_time"] = 0, ["money"] = 0f, ["fillage"] = 0f },
                });
            });
            var popups = game.Popups();
            var breeding = game.Service<IBreedingManager>();
            var cards = game.Service<ICardManager>();
            var finished = new List<BreedingFinishedMessage>();
            // Collects every BreedingFinishedMessage; exactly one is expected.
            game.Bus.Subscribe<BreedingFinishedMessage>(finished.Add);
            Navigate navigate = null;
            // Keeps the last Navigate published, which OpenBreeding needs as the window's action.
            game.Bus.Subscribe<Navigate>(each => navigate = each);
            var slot = breeding.GetBreedingSlots().First(each => each.Id == 1);
            var enclosure = game.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).First();
            // Both the park's breeding ability and the enclosure's couple appear only after the
            // seeded entities have loaded.
            Assert.True(game.RunUntil(() => game.Own.ParkManager.ParkData.CanBreed && enclosure.GetModule<EnclosureBreedingModule>().IsBreedingPossible() == BreedingState.Possible), "no couple");
            var lion = cards.GetCard(101);
            var baby = cards.GetCard(103);

            // the enclosure's breed button opens the window on the couple, selected; breed
            enclosure.GetModule<EnclosureBreedingModule>().GetSpecialButton().ClickDelegate(null);
            var window = OpenBreeding(game, navigate);
            Assert.Same(lion, window.SelectedAnimal.Card);
            Assert.True(window.BreedButton.gameObject.activeSelf);
            // Breeding asks for confirmation. The slot's Breeding is set once the server accepts,
            // and the server's first slot records the enclosure's id.
            window.OnBreedClicked();
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => slot.Breeding != null), string.Join("\n", game.Errors));
            Assert.Equal(enclosure.GetModule<EnclosureDataProvider>().Id, game.Server.State.BreedingSlots[0]["enclosure_instance_id"].Value<int>());
            // opened again, the window shows the enclosure's breeding: fodder, and a second slot
            window.gameObject.SetActive(false);
            window.gameObject.SetActive(true);
            Assert.Same(slot, window.SelectedOverviewSlot.Selection.Slot);
            window.OnFodderClicked();
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => slot.Breeding.Fodder), string.Join("\n", game.Errors));
            // The first locked slot is taken before the upgrade, so the test can later see that
            // this same slot was unlocked.
            var locked = breeding.GetBreedingSlots().First(each => each.Locked);
            window.OnUpgradeClicked();
            Game.Click(popups.Last());
            // the breeding's hour has passed, for the server and the client
            game.OnServer(state => state.BreedingSlots[0]["_completes"] = DateTime.UtcNow);
            slot.Breeding.CompletionDeltaTime = new DeltaTime(-1);
            // The upgrade and the completed breeding both have to land before the checks go on.
            Assert.True(game.RunUntil(() => !locked.Locked && finished.Count == 1), string.Join("\n", game.Errors));

            // The result popup is recognised by its data's card being the lion baby, card 103.
            Assert.True(game.RunUntil(() => popups.Any(each => each.Data is BackendNotificationData data && data.Card == baby)), "no breeding popup");
            Assert.Equal(1, baby.Count);
            Assert.Equal(1, game.Server.State.CountOf(103));
            // The statistics count and the server's action count both go from the seeded 2 to 3.
            Assert.Equal(3, game.Service<IStatistics>().GetActionAmount("breed", 3));   // what a "breed" task counts
            Assert.Equal(3, game.Server.State.AnimalActions[("breed", 3)]);
            // A finished breeding clears the slot, and the upgraded second slot is unlocked on the
            // server.
            Assert.Null(slot.Breeding);
            Assert.False((bool)game.Server.State.BreedingSlots[1]["locked"]);
            // Across breeding, fodder and the slot upgrade, coins fell by 200 and premium by 2 and
            // 10. Client and server agree on premium.
            Assert.Equal(5000 - 200, game.Server.State.Balance);
            Assert.Equal(50 - 2 - 10, game.Server.State.Premium);
            Assert.Equal(50 - 2 - 10, Balance(game).GetBalance(Currency.Premium));
            Assert.Empty(game.Errors);
        }

        /// <summary>An employee slot of the EmployeeWindow's list, with the widgets its view model sets; the player clicks it.</summary>
        private static void ClickSlot(EmployeeWindow window, IEmployeeSlot slot)
        {
            // The view model sets its state objects, tooltip and currency label when given a slot,
            // so each is created before Slot is assigned.
            var view = Game.Widget<EmployeeSlotViewModel>("slot " + slot.Id, window.transform);
            view.EmptyState = new GameObject("empty");
            view.UnlockedState = new GameObject("unlocked");
            view.OccupiedState = new GameObject("occupied");
            view.LockedState = new GameObject("locked");
            view.ToolTip = view.gameObject.AddComponent<GalsaNia.Quatatia.Modules.ToolTips.ToolTip>();
            view.CurrencyLabel = view.gameObject.AddComponent<GalsaNia.Quatatia.Payment.Scripts.CurrencyLabel>();
            view.CurrencyLabel.Value = view.gameObject.AddComponent<UILabel>();
            view.CurrencyLabel.Layout = view.gameObject.AddComponent<GalsaNia.Scripts.Layout.LayoutGroup>();
            view.Slot = slot;
            // The handler takes the clicked GameObject, carrying a Binder as the game's list items
            // do.
            window.OnEmployeeSlotSelected(view.gameObject.AddComponent<GalsaNia.Core.DataBinding.Binder>().gameObject);
        }

        /// <summary>
        /// The EmployeeSelectionNotification a free slot's popup shows, with its rows of employees; it gets the popup's data
        /// as the popup manager hands it over, which selects the first employee and marks those the player holds a card of free.
        /// </summary>
        private static INotification Choice(ShowPopupMessage popup)
        {
            // The row prefab needs every label, button, toggle, sprite and image part its view
            // model fills, since the notification instantiates one row per employee.
            var row = Game.Widget<EmployeeViewModel>("employee");
            row.Name = Game.Widget<UILabel>("name", row.transform);
            row.Duration = Game.Widget<UILabel>("duration", row.transform);
            row.ForFree = Game.Widget<UILabel>("free", row.transform);
            row.Back = Game.Widget<UISprite>("back", row.transform);
            row.ButtonNext = Game.Widget<UIButton>("next", row.transform);
            row.ButtonPrev = Game.Widget<UIButton>("prev", row.transform);
            row.SelectedToggle = Game.Widget<UIToggle>("selected", row.transform);
            row.ToolTip = row.gameObject.AddComponent<GalsaNia.Quatatia.Modules.ToolTips.ToolTip>();
            row.CurrencyLabel = Game.Widget<GalsaNia.Quatatia.Payment.Scripts.CurrencyLabel>("price", row.transform);
            row.CurrencyLabel.Value = Game.Widget<UILabel>("value", row.transform);
            row.CurrencyLabel.Layout = Game.Widget<GalsaNia.Scripts.Layout.LayoutGroup>("layout", row.transform);
            row.Image = Game.Widget<EmployeeImage>("image", row.transform);
            row.Image.EmployeeSingle = Game.Widget<UISprite>("single", row.transform);
            row.Image.EmployeeTeam = new GameObject("team");
            // (the popup class is internal to the game)
            var choice = new GameObject("selection").AddComponent(typeof(EmployeeWindow).Assembly.GetType(typeof(EmployeeWindow).Namespace + ".EmployeeSelectionNotification"));
            // Prefab and Table are read through reflection as public fields of that type, so they
            // are set the same way.
            choice.GetType().GetField("Prefab").SetValue(choice, row.gameObject);
            choice.GetType().GetField("Table").SetValue(choice, Game.Widget<UITable>("rows", choice.transform));
            ((INotification)choice).SetData(popup.Data);
            return (INotification)choice;
        }

        [Fact]
        public void UnlockingAnEmployeeSlotAndHiringAKeeperForFreeWithHisCardThenForCoins()
        {
            // the park has an administration building, which employees need; the player holds a keeper's card (and no
            // visitors' achievement pays coins meanwhile)
            using var game = Boot(state =>
            {
                // One keeper card, 701, in the library lets the first hire go free.
                state.Library[701] = 1;
                state.UserAchievements.Clear();
                // A building of template 3 gives the park the administration that
                // ParkData.CanAdminister reports.
                state.Park.Entities.Add(new GameServer.Entity
                {
                    Id = state.NextId(), Kind = "buildings", TemplateId = 3, X = 70, Y = 80,
                    Extra = new JObject { ["completion_delta_time"] = 0, ["next_acc_delta_time"] = 0, ["money"] = 0f, ["fillage"] = 0f },
                });
            });
            Assert.True(game.RunUntil(() => game.Own.ParkManager.ParkData.CanAdminister), "no administration");
            var popups = game.Popups();
            var employees = game.Service<IEmployeeManager>();
            var changed = 0;
            // Counts every employee slot change; three are expected, for one unlock and two hires.
            game.Bus.Subscribe<GalsaNia.Quatatia.Modules.Employees.Messages.EmployeeSlotChanged>(each => changed++);
            GameEntity worker = null;
            // The effect message's Employee is kept when present and the previous one otherwise,
            // so worker ends as the last employee entity shown.
            game.Bus.Subscribe<GalsaNia.Quatatia.Modules.Effects.Messages.ShowEffectMessage>(each => worker = each.Employee ?? worker);
            var locked = employees.GetEmployeeSlots().First(each => each.Locked);
            var free = employees.GetEmployeeSlots().First(each => !each.Locked);
            var keeper = employees.GetEmployees().First(each => each.Id == 1);
            var card = game.Service<ICardManager>().GetCard(701);

            // the EmployeeWindow with its slot list
            var window = new GameObject("employees");
            window.SetActive(false);
            var employeeWindow = window.AddComponent<EmployeeWindow>();
            var list = new GameObject("slots");
            list.SetActive(false);
            employeeWindow.EmployeeSlotsConfig = list.AddComponent<GalsaNia.Quatatia.Helper.SwipeListConfig>();
            employeeWindow.EmployeeSlotsConfig.ItemsPerPage = 4;
            window.SetActive(true);
            var shown = popups.Count;

            // a locked slot is bought; in a free one the player picks the keeper, free with his card
            ClickSlot(employeeWindow, locked);
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => !locked.Locked), string.Join("\n", game.Errors));
            var coins = game.Server.State.Balance;
            // A free slot opens the selection popup. It is confirmed with the Choice notification,
            // which selects the first employee, the keeper, free because of his card.
            ClickSlot(employeeWindow, free);
            Game.Click(popups.Last(), 0, Choice(popups.Last()));
            Assert.True(keeper.IsForFree);
            Assert.Equal(0, ((StandardNotificationData)popups.Last().Data).Price.Price);
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => free.Employee != null), string.Join("\n", game.Errors));
            // The free hire spends no coins but uses up the card on both client and server.
            Assert.Equal(coins, game.Server.State.Balance);
            Assert.Equal(0, card.Count);
            Assert.Equal(0, game.Server.State.CountOf(701));
            // the card is used up: the next keeper costs coins
            ClickSlot(employeeWindow, locked);
            Game.Click(popups.Last(), 0, Choice(popups.Last()));
            Assert.False(keeper.IsForFree);
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => locked.Employee != null), string.Join("\n", game.Errors));

            Assert.Equal(0, popups.Take(shown).Count(each => each.Sender == employeeWindow));
            // The same keeper object fills the first free slot.
            Assert.Same(keeper, free.Employee);
            // the keeper walks in the park
            Assert.NotNull(worker);
            Assert.Contains(worker, game.Own.EntityManager.GetEntities());
            Assert.Equal(3, changed);
            Assert.False((bool)game.Server.State.EmployeeSlots[1]["locked"]);
            // On the server both slots hold employee 1, and slot 1 is no longer locked.
            Assert.Equal(1, game.Server.State.EmployeeSlots[0]["employee_id"].Value<int>());
            Assert.Equal(1, game.Server.State.EmployeeSlots[1]["employee_id"].Value<int>());
            // Only the paid hire took coins, 300 of them after the unlock. Premium fell by 5, from
            // 50 to 45.
            Assert.Equal(coins - 300, game.Server.State.Balance);
            Assert.Equal(coins - 300, Balance(game).GetBalance(Currency.Default));
            Assert.Equal(50 - 5, Balance(game).GetBalance(Currency.Premium));
            Assert.Equal(45, game.Server.State.Premium);
            Assert.Empty(game.Errors);
        }

        /// <summary>The BoosterWindow with the widgets it reads: the selection, and the game with its card list and card slots.</summary>
        private static BoosterWindow OpenBoosters()
        {
            // Built inactive so that BoosterWindow's startup finds the selection, game view,
            // labels, tables and buttons already assigned.
            var window = new GameObject("boosters");
            window.SetActive(false);
            var boosters = window.AddComponent<BoosterWindow>();
            boosters.BoosterSelection = Game.Widget<UIWidget>("selection", window.transform).gameObject;
            boosters.BoosterGame = Game.Widget<UIWidget>("game", window.transform).gameObject;
            boosters.BronzeLabel = Game.Widget<UILabel>("bronze", window.transform);
            boosters.SilverLabel = Game.Widget<UILabel>("silver", window.transform);
            boosters.GoldLabel = Game.Widget<UILabel>("gold", window.transform);
            boosters.AdvisorTitle = Game.Widget<UILabel>("advisor", window.transform);
            boosters.AdvisorText = Game.Widget<UILabel>("advice", window.transform);
            boosters.CardList = Game.Widget<UITable>("list", window.transform);
            boosters.Cards = Game.Widget<UITable>("cards", window.transform);
            boosters.CardListPrefab = Game.Widget<BoosterListEntryViewModel>("entry").gameObject;
            // The card prefab's back and front each carry a TweenRotation for the turn, plus a
            // Binder, for the window to instantiate one per booster card.
            var card = Game.Widget<BoosterCardViewModel>("card");
            card.UnrevealedState = Game.Widget<UIWidget>("back", card.transform);
            card.UnrevealedState.gameObject.AddComponent<TweenRotation>();
            card.RevealedState = Game.Widget<UIWidget>("front", card.transform);
            card.RevealedState.gameObject.AddComponent<TweenRotation>();
            card.gameObject.AddComponent<GalsaNia.Core.DataBinding.Binder>();
            boosters.CardPrefab = card.gameObject;
            boosters.RevealRandom = Game.Widget<UIButton>("random", window.transform);
            boosters.RedeemCards = Game.Widget<UIButton>("redeem", window.transform);
            boosters.BuyAnotherTry = Game.Widget<UIButton>("try", window.transform);
            // The buy-another-try button gets a child label, which the window reads.
            Game.Widget<UILabel>("try label", boosters.BuyAnotherTry.transform);
            window.SetActive(true);
            return boosters;
        }

        [Fact]
        public void BuyingOpeningRevealingAndRedeemingABooster()
        {
            using var game = Boot();
            var popups = game.Popups();
            IBoosterGameData open = null;
            var revealed = new List<CardRevealedMessage>();
            BoosterClosedMessage closed = null;
            // Subscriptions record the opened game's data, each reveal, the closing message, and
            // the booster returned by the successful purchase.
            game.Bus.Subscribe<BoosterOpenedMessage>(each => open = each.BoosterGameData);
            game.Bus.Subscribe<CardRevealedMessage>(revealed.Add);
            game.Bus.Subscribe<BoosterClosedMessage>(each => closed = each);
            VOBooster bought = null;
            game.Bus.Subscribe<PaymentSuccessMessage<BuyBoosterResponse>>(each => bought = each.Response.Data.Booster);

            // the BoosterWindow lists the packs with prices; no gold pack is owned, so the gold button buys one
            var window = OpenBoosters();
            // The window shows the pack selection once it has the packs and their prices.
            Assert.True(game.RunUntil(() => window.BoosterSelection.activeSelf), string.Join("\n", game.Errors));
            // With no gold pack owned, the gold button buys one. Its confirmation is clicked, and
            // the response's booster is kept.
            window.GoldClicked();
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => bought != null), string.Join("\n", game.Errors));
            // then it opens it: the eight cards lie face down; one is turned, then the rest of the reveals, redeem
            window.GoldClicked();
            Assert.True(game.RunUntil(() => window.BoosterGame.activeSelf), string.Join("\n", game.Errors));
            var cards = window.Cards.GetComponentsInChildren<BoosterCardViewModel>();
            // All eight cards are bound and none are revealed yet.
            Assert.Equal(8, cards.Count(each => each.BoosterCard != null && !each.BoosterCard.Revealed));
            // Turning the first card by hand is one reveal.
            window.BoosterCardClicked(cards[0].gameObject);
            Assert.True(game.RunUntil(() => revealed.Count == 1), string.Join("\n", game.Errors));
            Assert.True(cards[0].BoosterCard.Revealed);
            // The random reveal uses up the remaining reveals, taking the total from 1 to 5.
            window.RevealRandomCards();
            Assert.True(game.RunUntil(() => revealed.Count == 5), string.Join("\n", game.Errors));
            // Redeeming closes the booster and hands over the revealed cards.
            window.RedeemBoosterCards();
            Assert.True(game.RunUntil(() => closed != null), string.Join("\n", game.Errors));

            Assert.Equal(BoosterQuality.Gold, bought.Quality);
            Assert.Equal(1, bought.Count);
            // With 5 of 8 cards revealed, RevealsLeft is 0 and CardsLeft is 3.
            Assert.Equal(0, open.RevealsLeft);
            Assert.Equal(3, open.CardsLeft);
            Assert.Equal(5, closed.Cards.Count);
            // Each redeemed card's count on the client equals the server's count for that card id.
            Assert.All(closed.Cards, each => Assert.Equal(game.Server.State.CountOf(each.Id), each.Count));
            // The server no longer holds an open booster, and its booster count under key 3 is
            // back to 0.
            Assert.Null(game.Server.State.OpenBooster);
            Assert.Equal(0, game.Server.State.Boosters[3]);
            // The gold pack was the only premium spend: 50 down to 35, on both sides.
            Assert.Equal(35, game.Server.State.Premium);
            Assert.Equal(35, Balance(game).GetBalance(Currency.Premium));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void BankExchangesPremiumForCoinsButAnUnpaidRealMoneyPurchaseGrantsNothing()
        {
            using var game = Boot();
            var popups = game.Popups();
            var payment = game.Service<IPaymentManager>();

            // the BankWindow with its widgets: the player picks 3 premium and exchanges them
            var window = new GameObject("bank");
            window.SetActive(false);
            var bank = window.AddComponent<BankWindow>();
            // All of BankWindow's widgets sit on its own GameObject, which is enough for the
            // exchange flow.
            bank.ExchangeLabel = window.AddComponent<UILabel>();
            bank.ExchangeButton = window.AddComponent<UIButton>();
            bank.IncreaseButton = window.AddComponent<UIButton>();
            bank.DecreaseButton = window.AddComponent<UIButton>();
            bank.Input = window.AddComponent<UIInput>();
            window.SetActive(true);
            // Three increases select 3 premium. CalcMoney shows 300 coins, so each premium is
            // worth 100 coins here.
            for (int i = 0; i < 3; i++) bank.IncreaseMoney();
            bank.CalcMoney();
            Assert.Equal("300", bank.ExchangeLabel.text);
            // The exchange is confirmed: premium goes from 50 to 47 and coins from 5000 to 5300,
            // on client and server.
            bank.Exchange();
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => Balance(game).GetBalance(Currency.Premium) == 47), string.Join("\n", game.Errors));
            Assert.Equal(5300, Balance(game).GetBalance(Currency.Default));
            Assert.Equal(5300, game.Server.State.Balance);
            Assert.Equal(47, game.Server.State.Premium);

            // buying premium opens the payment window (the scene's, hidden) on the store's packages; the player taps the
            // best price: the store answers unpaid, so nothing goes to the payment server
            var gui = new GameObject("payment");
            gui.SetActive(false);
            var premium = gui.AddComponent<PaymentGUI>();
            premium.BestPriceLabel = Game.Widget<UILabel>("best price", gui.transform);
            premium.BubbleText = Game.Widget<UILabel>("bubble", gui.transform);
            premium.Headline = Game.Widget<UILabel>("headline", gui.transform);
            premium.SalesTax = Game.Widget<UILabel>("tax", gui.transform);
            premium.RabbitTransform = new GameObject("rabbit").transform;
            premium.DiamontTransform = new GameObject("diamond").transform;
            premium.PaymentItems = new[] { "small", "large" }.Select(name =>
            {
                var item = Game.Widget<PaymentItem>(name, gui.transform);
                item.Headline1 = Game.Widget<UILabel>("headline", item.transform);
                item.Headline2 = Game.Widget<UILabel>("headline 2", item.transform);
                item.Price = Game.Widget<UILabel>("price", item.transform);
                item.BonusTransform = new GameObject("bonus").transform;
                item.BonuslLabel = Game.Widget<UILabel>("bonus", item.transform);
                item.CardImage = Game.Widget<UI2DSprite>("card", item.transform);
                return item;
            }).ToArray();
            // BuyPremium opens the window held by the PaymentController singleton, so the test's
            // window is assigned there first.
            PaymentController.Instance.Window = premium;
            var succeeded = 0;
            game.Bus.Subscribe<PremiumPaymentSucceededMessage>(each => succeeded++);
            bank.BuyPremium();
            Assert.True(gui.activeSelf);
            // Package prices and the bonus come from the store's answer and are shown in the item
            // labels.
            Assert.Equal("0.99 EUR*", premium.PaymentItems[0].Price.text);
            Assert.Equal("3.99 EUR*", premium.PaymentItems[1].Price.text);
            Assert.Equal("25%", premium.PaymentItems[1].BonuslLabel.text);
            // The large package is bought, and the store reports it unpaid.
            premium.PaymentItems[1].OnPurchase();
            // Instance is a singleton that outlives this test, so the test's window is removed
            // from it again.
            PaymentController.Instance.Window = null;
            // The condition never holds, so this only lets the game run for a bounded time; the
            // result is ignored.
            game.RunUntil(() => false, 1);
            // After the unpaid answer the window is hidden again, no success message was
            // published, and premium stays at 47 on both sides.
            Assert.False(gui.activeSelf);
            Assert.Equal(0, succeeded);
            Assert.Equal(47, Balance(game).GetBalance(Currency.Premium));
            Assert.Equal(47, game.Server.State.Premium);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void TheServerRefusesTooLowALevelTooLittleBalanceAndAFullSlot()
        {
            using var game = Boot();
            var popups = game.Popups();
            var payment = game.Service<IPaymentManager>();
            var cards = game.Service<ICardManager>();
            var failures = new List<PaymentFailure>();
            // Both subscriptions read the failure reason from the failed request's own Response,
            // in the order the failures arrive.
            game.Bus.Subscribe<PaymentFailMessage<BuyCardResponse>>(each => failures.Add(((BuyCardRequest)each.Sender).Response.ErrorReason));
            game.Bus.Subscribe<PaymentFailMessage<StartBreedingResponse>>(each => failures.Add(((StartBreedingRequest)each.Sender).Response.ErrorReason));

            // a second breeding into the slot that is breeding already
            var breeding = game.Service<IBreedingManager>();
            var slot = breeding.GetBreedingSlots().First(each => !each.Locked);
            var enclosure = game.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).First();
            var lion = cards.GetCard(101);
            // The same breeding request is sent twice, each confirmed. The first fills the slot,
            // and the second finds it busy, which gives the first failure, Invalid.
            for (int i = 0; i < 2; i++)
            {
                payment.ExecuteRequest(new StartBreedingRequest(slot, lion, enclosure, lion.GetCardInfo<BreedingCardInfo>().BreedingPrice, game.Service<BreedingPaymentService>()));
                Game.Click(popups.Last());
            }
            Assert.True(game.RunUntil(() => failures.Count == 1), string.Join("\n", game.Errors));

            // the tiger needs level 8 (the player has 3)
            payment.ExecuteRequest(new BuyCardRequest(cards.GetCard(801), 1, game.Service<CardPaymentService>()));
            Assert.True(game.RunUntil(() => failures.Count == 2), string.Join("\n", game.Errors));
            // coins spent elsewhere: the client still shows enough, the server has 100
            game.OnServer(s => s.Balance = 100);
            payment.ExecuteRequest(new BuyCardRequest(cards.GetCard(102), 1, game.Service<CardPaymentService>()));
            Assert.True(game.RunUntil(() => failures.Count == 3), string.Join("\n", game.Errors));
            // After that refusal the client's balance shows the server's 100.
            Assert.Equal(100, Balance(game).GetBalance(Currency.Default));
            // The reasons arrive in the order the requests were sent.
            Assert.Equal(new[] { PaymentFailure.Invalid, PaymentFailure.Level, PaymentFailure.Balance }, failures);
            Assert.Equal(0, game.Server.State.CountOf(801));
            // Card 102 stays at the single copy it had, the tiger stays unowned, and the first
            // breeding still occupies the slot.
            Assert.Equal(1, game.Server.State.CountOf(102));
            Assert.Equal(100, game.Server.State.Balance);
            Assert.NotNull(slot.Breeding);
            Assert.Empty(game.Errors);
        }
    }
}
