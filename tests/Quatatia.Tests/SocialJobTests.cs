/*
 * Integration tests of the friends, messages, ignore list, trade, card parts and gifts features,
 * run against a Game whose server state is reachable through game.Server.State and game.OnServer.
 * Each test subscribes to bus messages or request completion events to collect results, triggers
 * manager calls or UI script methods, and pumps the game with RunUntil until a condition holds. It
 * then checks both client objects and server state, and ends by asserting that no errors were
 * recorded. UI scripts get their widgets from Fill, which creates objects for unset public fields;
 * OpenTradeWindow wires the trade views by hand, and Item builds a clicked list item carrying its
 * data. Confirmation popups are collected and answered with Game.Click.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Ignore;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using Galsania.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Quatatia.Tests
{
    public class SocialJobTests
    {
        /// <summary>
        /// True only when the popup carries StandardNotificationData whose content contains the
        /// text; a null Content is treated as an empty string.
        /// </summary>
        private static bool Shows(ShowPopupMessage popup, string text)
        {
            var data = popup.Data as StandardNotificationData;
            return data != null && (data.Content ?? "").Contains(text);
        }

        /// <summary>
        /// Subscribes before calling RefreshFriends so the FriendsChangedMessage cannot be missed,
        /// and copies the list with ToList. The subscription stays active, but the returned list is
        /// the first snapshot; the test fails if no list arrives.
        /// </summary>
        private static List<IFriend> Friends(Game game)
        {
            List<IFriend> friends = null;
            game.Bus.Subscribe<FriendsChangedMessage>(m => friends = m.Friends.ToList());
            game.Service<IFriendsManager>().RefreshFriends();
            Assert.True(game.RunUntil(() => friends != null), "no friend list");
            return friends;
        }

        // Visit a friend's park, do its jobs, return to the own park with its entities; in a second visit the
        // jobs are completed for premium in the visit's HUD.
        [Fact]
        public void VisitFriendPark_HelpsAndReturnsToOwnPark()
        {
            using var game = new Game().Started();
            var friends = game.Service<IFriendsManager>();
            var instances = game.Service<IInstanceManager>();
            var popups = game.Popups();
            var all = Friends(game);
            var ben = all.Single(f => f.Name == "Ben");
            var before = game.Own.EntityManager.GetEntities().ToList();
            // the HUD of a visit (FriendVisitUi, internal to the game), whose buttons the player presses
            var hud = new GameObject("visit");
            // The HUD stays inactive while its component is added and filled, so its scripts start
            // only once their fields are set.
            hud.SetActive(false);
            // FriendVisitUi is internal, so it is looked up by name in the assembly that defines
            // FriendTask.
            var ui = Fill(hud.AddComponent(typeof(FriendTask).Assembly.GetType("FriendVisitUi")), hud.transform);
            hud.SetActive(true);
            // Presses a HUD button by invoking the public parameterless method of that name
            // through reflection.
            Action<string> press = button => ui.GetType().GetMethod(button).Invoke(ui, null);
            // the answers to the jobs done
            var answered = 0;
            // Counts the answers to jobDone requests, whichever code path sends them.
            game.Service<FriendsService>().jobDone.OnComplete += r => answered++;

            friends.VisitFriend(ben);
            // Waits until the friend's park is loaded, is the current instance and has jobs; on
            // failure the message lists the game's errors.
            Assert.True(game.RunUntil(() => instances.Friend != null && instances.Current == instances.Friend && friends.GetVisitingFriend().TotalJobs > 0), "no visit: " + string.Join("\n", game.Errors));
            Assert.False(instances.IsOwn);
            // The loaded park must hold at least as many entities as the server records for Ben.
            Assert.True(instances.Friend.EntityManager.GetEntities().Count() >= game.Server.State.Friends.Single(f => f.Name == "Ben").Park.Entities.Count);

            var visit = friends.GetVisitingFriend();
            var stars = game.Server.State.Stars;
            // ToList takes the full task list before any click runs, and each task's first visible
            // pin is clicked.
            foreach (var task in instances.Friend.EntityManager.GetEntities().SelectMany(e => e.GetModules<FriendTask>()).ToList()) task.PinClicked(task.VisiblePins.FirstOrDefault());
            // the 10th job is sent at once; its answer comes before the player leaves
            Assert.True(game.RunUntil(() => answered == 1));
            press("Leave");
            Assert.True(game.RunUntil(() => instances.IsOwn && instances.Friend == null));
            Assert.Same(game.Own, instances.Current);
            // Intersect with the entities taken before the visit counts the own entities still
            // present as the same objects after returning.
            Assert.True(before.Intersect(game.Own.EntityManager.GetEntities()).Count() >= game.Server.State.Park.Entities.Count);
            var server = game.Server.State.Friends.Single(f => f.Name == "Ben");
            // The server's job count for Ben can settle after the player has left, so this is
            // waited for rather than read at once.
            Assert.True(game.RunUntil(() => game.OnServer(s => server.JobsDone) == visit.TotalJobs));
            // today's jobs are in the friend's star log
            Assert.Equal(visit.TotalJobs, game.OnServer(s => (int)server.JobsLog[0]["jobs_done"]));
            // The visit earns exactly one star.
            Assert.Equal(stars + 1, game.Server.State.Stars);

            // Carla's park: a job by hand, the others of her 10 bought
            friends.VisitFriend(all.Single(f => f.Name == "Carla"));
            Assert.True(game.RunUntil(() => instances.Current == instances.Friend && friends.GetVisitingFriend().TotalJobs > 0), string.Join("\n", game.Errors));
            visit = friends.GetVisitingFriend();
            // Carla's park offers 10 jobs; one is done by hand below and the rest are bought.
            Assert.Equal(10, visit.TotalJobs);
            var job = instances.Friend.EntityManager.GetEntities().SelectMany(e => e.GetModules<FriendTask>()).First();
            job.PinClicked(job.VisiblePins.FirstOrDefault());
            int premium = game.Server.State.Premium;
            stars = game.Server.State.Stars;
            press("CompleteAllJobs");
            // CompleteAllJobs opens a confirmation popup, and clicking it confirms the purchase.
            Game.Click(popups.Last());
            Assert.True(game.RunUntil(() => visit.JobsDone == 10), string.Join("\n", game.Errors));
            press("Leave");
            Assert.True(game.RunUntil(() => instances.IsOwn && instances.Friend == null));
            Assert.Equal(10, game.OnServer(s => s.Friends.Single(f => f.Name == "Carla").JobsDone));
            // Buying the remaining jobs of the 10 costs 2 premium, and the visit still earns one
            // star.
            Assert.Equal(premium - 2, game.Server.State.Premium);
            Assert.Equal(stars + 1, game.Server.State.Stars);
            Assert.Empty(game.Errors);
        }

        // A mass mail goes out to each chosen friend and is answered as a mass mail; a mail to an unknown name is refused.
        [Fact]
        public void MassMail_ReachesEachFriendAndIsAnswered()
        {
            using var game = new Game().Started();
            var friends = Friends(game);
            var results = new List<CreateMessageResult>();
            game.Bus.Subscribe<FriendMessageCreatedMessage>(m => results.Add(m.Result));
            var multi = new List<CreateMessageResult>();
            // Counts the answers to the multi-message request, separately from the bus messages.
            game.Service<FriendsService>().createMultiMessage.OnComplete += multi.Add;

            // The array overload sends a single mail to the first two friends' user ids.
            game.Service<IFriendsManager>().SendMessage(friends.Take(2).Select(f => f.UserId).ToArray(), "Party", "Come over");
            // The name overload targets a user that does not exist.
            game.Service<IFriendsManager>().SendMessage("Nobody", "Party", "Come over");
            Assert.True(game.RunUntil(() => results.Count == 2));
            // Two results in this order: the mass mail is published once as a success, then the
            // refused mail as an unknown recipient.
            Assert.Equal(new[] { CreateMessageResult.SUCCESS, CreateMessageResult.ERROR_UNKNOWN_RECIPIENT }, results);
            Assert.Equal(CreateMessageResult.SUCCESS, multi.Single());
            // Box 1 holds one "Party" message for each of the two friends; the refused mail adds
            // none.
            Assert.Equal(2, game.Server.State.Messages.Count(m => m.Box == 1 && m.Title == "Party"));
            Assert.Empty(game.Errors);
        }
    
        // Invite a player by name, accept an invite, note, star log, remove a friend, change the user name.
        [Fact]
        public void Friends_InviteAcceptNoteRemoveAndRename()
        {
            using var game = new Game().Started();
            var manager = game.Service<IFriendsManager>();
            var state = game.Server.State;
            var popups = game.Popups();
            var events = new List<object>();
            game.Bus.Subscribe<FriendInvitedMessage>(events.Add);
            game.Bus.Subscribe<FriendNoteChangedMessage>(events.Add);
            game.Bus.Subscribe<FriendRemovedMessage>(events.Add);
            game.Bus.Subscribe<FriendStarLogEntriesChangedMessage>(events.Add);
            game.Bus.Subscribe<UserNameChangedMessage>(events.Add);
            var anna = Friends(game).Single(f => f.Name == "Anna");

            manager.OpenFriendInvite();
            // Clicking the invite popup leads to a second popup listing suggested players.
            Game.Click(popups.Single());
            Assert.True(game.RunUntil(() => popups.Count == 2));
            Assert.Equal(new[] { "Dora", "Emil" }, ((FriendSuggestionsNotificationData)popups[1].Data).FriendSuggestions.Select(f => f.Name));

            // The lowercase name still produces an outgoing invite to Dora.
            manager.ValidateInvite("dora");
            Assert.True(game.RunUntil(() => events.OfType<FriendInvitedMessage>().Any()));
            Assert.Contains(state.Invites, i => i.User.Name == "Dora" && !i.Incoming);

            // The server creates an incoming invite from Emil; clicking its popup accepts it,
            // which makes Emil a friend and removes the invite.
            var invite = game.OnServer(s => s.ReceiveInvite("Emil"));
            Assert.True(game.RunUntil(() => popups.Any(p => p.Data is FriendInviteNotificationData)), "no invite popup");
            Game.Click(popups.Single(p => p.Data is FriendInviteNotificationData));
            Assert.True(game.RunUntil(() => game.OnServer(s => s.Friends.Any(f => f.Name == "Emil"))));
            Assert.DoesNotContain(invite, state.Invites);

            manager.UpdateNote(anna.Id, "waters the lions");
            manager.GetFriendStarLogJobs(anna);
            manager.RemoveFriend(anna.Id);
            ((UserManager)game.Service<IUserManager>()).ChangeUserName("Keeper");
            // Five events in all: the invite from earlier plus the note change, the star log, the
            // removal and the rename.
            Assert.True(game.RunUntil(() => events.Count == 5), string.Join("\n", game.Errors));
            Assert.Equal("waters the lions", state.Users.Single(u => u.Name == "Anna").Note);
            Assert.DoesNotContain(state.Friends, f => f.Name == "Anna");
            Assert.NotEmpty(events.OfType<FriendStarLogEntriesChangedMessage>().Single().Entries);
            Assert.Equal("Keeper", state.UserName);
            Assert.Empty(game.Errors);
        }

        // Rules: an unknown name or an existing friend cannot be invited; a declined invite makes no friend; a user name in use cannot be taken.
        [Fact]
        public void Friends_InviteOfUnknownOrFriendAndTakenNameAreRefused()
        {
            using var game = new Game().Started();
            var manager = game.Service<IFriendsManager>();
            var popups = game.Popups();
            UserNameChangedMessage renamed = null;
            game.Bus.Subscribe<UserNameChangedMessage>(m => renamed = m);

            // Both invites are refused, one for an unknown name and one for an existing friend;
            // together they give the two popups awaited below, and no invite is stored.
            manager.ValidateInvite("Nobody");
            manager.ValidateInvite("Ben");
            ((UserManager)game.Service<IUserManager>()).ChangeUserName("Dora");
            Assert.True(game.RunUntil(() => popups.Count == 2 && renamed != null));
            Assert.Empty(game.Server.State.Invites);
            game.OnServer(s => s.ReceiveInvite("Dora"));
            Assert.True(game.RunUntil(() => popups.Count == 3));
            // The second button of Dora's invite popup declines it, which clears the invites
            // without adding a friend.
            Game.Click(popups[2], 1);
            Assert.True(game.RunUntil(() => game.OnServer(s => !s.Invites.Any())));
            Assert.DoesNotContain(game.Server.State.Friends, f => f.Name == "Dora");
            Assert.Contains(popups, p => ((StandardNotificationData)p.Data).Icon == "error");
            Assert.Equal("user_exists", renamed.Response.State);
            Assert.Equal("Zookeeper", game.Server.State.UserName);
            Assert.Empty(game.Errors);
        }

        // Inbox, outbox, write, read and delete messages; ignoring a player hides their messages.
        [Fact]
        public void Messages_WriteReadDeleteAndIgnore()
        {
            using var game = new Game().Started();
            var manager = game.Service<IFriendsManager>();
            var ignore = game.Service<IgnoreManager>();
            var state = game.Server.State;
            var boxes = new List<FriendMessagesChangedMessage>();
            game.Bus.Subscribe<FriendMessagesChangedMessage>(boxes.Add);
            var events = new List<object>();
            game.Bus.Subscribe<FriendMessageCreatedMessage>(events.Add);
            game.Bus.Subscribe<FriendMessageReceivedMessage>(events.Add);
            game.Bus.Subscribe<FriendMessageDeletedMessage>(events.Add);
            var ignored = new List<IgnoreEventArgs>();
            ignore.OnIgnoreUserComplete += (o, e) => ignored.Add(e);
            ignore.OnGetIgnoresComplete += (o, e) => ignored.Add(e);

            // Requests the first inbox page of 10 messages at offset 0; the server reports 2
            // messages in total.
            manager.GetOffsettedInboxMessages(10, 0);
            Assert.True(game.RunUntil(() => boxes.Count == 1));
            Assert.Equal(2, boxes[0].Total);

            manager.SendMessage("Ben", "Hi", "How are the zebras?");
            // Reads message 1, which arrives as a FriendMessageReceivedMessage; together with the
            // sent mail's result this gives 2 events.
            manager.GetMessage(1);
            Assert.True(game.RunUntil(() => events.Count == 2));
            Assert.Equal(CreateMessageResult.SUCCESS, events.OfType<FriendMessageCreatedMessage>().Single().Result);
            Assert.Equal("Welcome to the zoo!", events.OfType<FriendMessageReceivedMessage>().Single().Message.Data);
            manager.GetOutboxMessages(10, 0);
            Assert.True(game.RunUntil(() => boxes.Count == 2));
            // The outbox page holds only the mail just sent.
            var sent = boxes[1].Messages.Single();
            Assert.Equal("Ben", sent.Receiver);

            manager.DeleteMessages(new[] { sent.Id });
            // Deleting the sent mail makes the third event, and ignoring Emil gives the first
            // ignore answer.
            ignore.createIgnoreByUsername("Emil");
            Assert.True(game.RunUntil(() => events.Count == 3 && ignored.Count == 1));
            ignore.getIgnores(10, 0);
            // the player opens the messages (FriendMessages, the inbox tab checked as in the scene): the inbox's first page
            var hidden = new GameObject("hidden");
            // Widgets created under this inactive parent never start on their own.
            hidden.SetActive(false);
            var window = new GameObject("messages");
            window.SetActive(false);
            // The inbox tab is checked before the window is activated, so activation loads the
            // inbox's first page, which becomes the third box message.
            Fill(window.AddComponent<FriendMessages>(), hidden.transform).InboxTab.value = true;
            window.SetActive(true);
            Assert.True(game.RunUntil(() => boxes.Count == 3 && ignored.Count == 2));
            // The second ignore answer lists Emil, and the reloaded inbox now shows only "Hello":
            // the ignored player's message is hidden.
            Assert.Equal("Emil", ignored[1].data.Single().Name);
            Assert.Equal("Hello", boxes[2].Messages.Single().Title);
            // The deleted sent mail is gone from box 1 on the server.
            Assert.DoesNotContain(state.Messages, m => m.Box == 1);
            Assert.Empty(game.Errors);
        }

        // Deleting the opened message (the read view's delete button) closes it and reloads the inbox shown.
        [Fact]
        public void Messages_DeletingTheOpenedMessageReloadsTheInbox()
        {
            using var game = new Game().Started();
            var boxes = new List<FriendMessagesChangedMessage>();
            game.Bus.Subscribe<FriendMessagesChangedMessage>(boxes.Add);
            var hidden = new GameObject("hidden");
            hidden.SetActive(false);
            var window = new GameObject("messages");
            window.SetActive(false);
            var messages = Fill(window.AddComponent<FriendMessages>(), hidden.transform);
            messages.InboxTab.value = true;
            window.SetActive(true);
            Assert.True(game.RunUntil(() => boxes.Count == 1));
            var opened = boxes[0].Messages.First();
            // Item builds a list entry whose view model carries the opened message and passes its
            // object as the clicked item, which opens the read view.
            messages.OnMessageClicked(Item<FriendMessageViewModel>(messages, vm => vm.FriendMessage = opened));
            Assert.True(game.RunUntil(() => messages.ReadMessage.gameObject.activeSelf));

            // Deleting from the read view must close it and reload the inbox; the reloaded page no
            // longer holds the message.
            messages.OnDeleteMessageClicked();
            Assert.True(game.RunUntil(() => boxes.Count > 1), "the inbox is not reloaded");
            Assert.DoesNotContain(boxes.Last().Messages, m => m.Id == opened.Id);
            Assert.False(messages.ReadMessage.gameObject.activeSelf);
            Assert.Empty(game.Errors);
        }

        // The ignore list is closed before the ignored users it asked for arrive.
        [Fact]
        public void IgnoreList_ClosedBeforeTheReplyArrives()
        {
            using var game = new Game().Started();
            var window = new GameObject("ignore list");
            window.SetActive(false);
            // The list's widgets are created under its own window, and EntriesPerPage is set
            // before activation.
            var list = Fill(window.AddComponent<FriendIgnoreListView>(), window.transform);
            list.EntriesPerPage = 10;
            window.SetActive(true);
            list.Refresh();
            // The window is closed right after the request, so the reply arrives for an inactive
            // list.
            window.SetActive(false);
            // Runs the game with a condition that never holds, limited by the second argument, so
            // the reply is processed; no error may result.
            game.RunUntil(() => false, 1);
            Assert.Empty(game.Errors);
        }
    
        /// <summary>Gives a script the widgets its scene would: a new object for each unset GameObject or component field, under the parent.</summary>
        private static T Fill<T>(T script, Transform parent, int depth = 1) where T : Component
        {
            // Only public fields that are still null are considered, so fields assigned beforehand
            // keep their values; Transform fields are skipped.
            foreach (var field in script.GetType().GetFields().Where(f => f.GetValue(script) == null && f.FieldType != typeof(Transform)))
            {
                // Fields of other types, such as strings or numbers, are left alone.
                if (field.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(field.FieldType)) continue;
                var go = new GameObject(field.Name);
                go.transform.parent = parent;
                // Each created widget gets a new GameObject named after the field and placed under
                // the parent. For a GameObject field that object itself is used; otherwise a
                // component of the field's type is added to it.
                var made = field.FieldType == typeof(GameObject) ? (object)go : go.AddComponent(field.FieldType);
                field.SetValue(script, made);
                // a list shows pages of 4 items; a widget made of widgets (a price label, a card image) has its own
                if (made is GalsaNia.Quatatia.Helper.SwipeListConfig list) list.ItemsPerPage = 4;
                else if (depth > 0 && made is MonoBehaviour && !(made is ViewModelBehavior)) Fill((Component)made, parent, depth - 1);
            }
            return script;
        }

        /// <summary>
        /// The TradeWindow opened with its views: the parts overview, its offers and the slot list work, the other views
        /// (hidden) keep what the player's clicks set.
        /// </summary>
        private static TradeWindow OpenTradeWindow()
        {
            var hidden = new GameObject("hidden");
            hidden.SetActive(false);
            var go = new GameObject("trade");
            // The window stays inactive until all its views and fields are set, so it starts fully
            // wired.
            go.SetActive(false);
            var window = go.AddComponent<TradeWindow>();
            window.PartsOverview = Game.Widget<PartsOverviewViewModel>("parts", go.transform);
            window.PartsOverview.OffersOverview = Game.Widget<OffersOverviewViewModel>("offers", window.PartsOverview.transform);
            // Each view gets a back reference to the window, which its button handlers use.
            window.PartsOverview.OffersOverview.TradeWindow = window;
            window.SlotSelection = Game.Widget<TradeSlotSelection>("slots", go.transform);
            window.SlotSelection.TradeWindow = window;
            // the slot list makes a page of one cell from its prefab
            var cell = Game.Widget<TradeSlotViewModel>("slot", hidden.transform);
            // The slot cell used as the list prefab is filled and given a Binder, like the items
            // made by Item.
            Fill(cell, cell.transform).gameObject.AddComponent<GalsaNia.Core.DataBinding.Binder>();
            var list = window.SlotSelection.PagedListConfig = Game.Widget<GalsaNia.Quatatia.Helper.PagedListConfig>("slot list", hidden.transform);
            // A page size of 1 makes the slot table show a single cell for the single trade slot.
            list.ItemsPerPage = 1;
            list.Prefab = cell.gameObject;
            list.Table = Game.Widget<UITable>("table", window.SlotSelection.transform);
            // Runs after the explicit assignments, so the wired views are kept and only the
            // remaining fields are created.
            Fill(window, hidden.transform);
            // Each view, including those just created by Fill(window), is filled again under the
            // hidden parent so that its own widgets exist.
            foreach (var view in new Component[] { window.PartsOverview, window.PartsOverview.OffersOverview, window.SlotSelection, window.TradeSelection, window.TradeAcceptSelection, window.TradePartnerSelection })
                Fill(view, hidden.transform);
            go.SetActive(true);
            return window;
        }

        /// <summary>An item of a window's list with its data, as the player clicks it.</summary>
        private static GameObject Item<T>(Component window, Action<T> data) where T : Component
        {
            // The item is created and filled under the window, receives its data through the
            // callback, and gets a Binder; its GameObject is what a list click passes to the
            // window's handlers.
            var item = Fill(Game.Widget<T>(typeof(T).Name, window.transform), window.transform);
            data(item);
            return item.gameObject.AddComponent<GalsaNia.Core.DataBinding.Binder>().gameObject;
        }

        // In the TradeWindow of a park with the exchange: decline a friend's offer, accept a market offer with an
        // own part, offer a part to a friend in a slot, cancel it.
        [Fact]
        public void Trade_AcceptInsertCancelAndDecline()
        {
            using var game = new Game();
            // A building is added to the server park before the game starts, so the park loads
            // with it; the test then waits for CanTrade.
            game.OnServer(s => s.Park.Entities.Add(new GameServer.Entity
            {
                Id = s.NextId(), Kind = "buildings", TemplateId = 5, X = 70, Y = 80,
                Extra = new JObject { ["completion_delta_time"] = 0, ["next_acc_delta_time"] = 0, ["money"] = 0f, ["fillage"] = 0f },
            }));
            game.Started();
            var trade = game.Service<ITradeManager<ICard>>();
            var parts = game.Service<ICardPartManager>();
            var state = game.Server.State;
            // the trade's popups (the game's others, e.g. an achievement's, may come between)
            var popups = new List<ShowPopupMessage>();
            // Only popups whose sender's type is in the trade namespace are kept, so popup indexes
            // below count trade popups only.
            game.Bus.Subscribe<ShowPopupMessage>(p => { if (p.Sender.GetType().Namespace.StartsWith("GalsaNia.Quatatia.Modules.Trade")) popups.Add(p); });
            var events = new List<object>();
            game.Bus.Subscribe<TradeSlotsChangedMessage>(events.Add);
            game.Bus.Subscribe<TradeOfferAcceptedMessage>(events.Add);
            game.Bus.Subscribe<TradeOfferInserted>(events.Add);
            game.Bus.Subscribe<TradeOfferCanceledMessage>(events.Add);
            game.Bus.Subscribe<TradeOfferDeclinedMessage>(events.Add);
            var ben = Friends(game).Single(f => f.Name == "Ben");
            Assert.True(game.RunUntil(() => game.Own.ParkManager.ParkData.CanTrade), "no exchange");
            var window = OpenTradeWindow();
            var offers = window.PartsOverview.OffersOverview;

            window.PartsOverview.ShowOffers();
            Assert.True(game.RunUntil(() => offers.InsertPrice != null && trade.Offers != null), string.Join("\n", game.Errors));
            // Anna's personal offer requests part 802; declining it asks for confirmation, after
            // which only the market offer remains.
            var fromAnna = trade.Offers.Single(o => o.IsPersonalOffer);
            Assert.Equal(802, fromAnna.Request.Id);
            offers.OfferCardSelected(Item<TradeOfferCardViewModel>(window, c => { c.Offer = fromAnna; c.Card = fromAnna.Offer; }));
            offers.DeclineOffer();
            Game.Click(popups.Single());
            Assert.True(game.RunUntil(() => events.OfType<TradeOfferDeclinedMessage>().Any() && trade.Offers.Count() == 1));

            // the market offer asks for any part of its rarity: the player gives the tiger part
            var market = trade.Offers.Single();
            var balance = state.Balance;
            offers.OfferCardSelected(Item<TradeOfferCardViewModel>(window, c => { c.Offer = market; c.Card = market.Offer; }));
            // The market offer can be accepted, and the accepting part, 802, is chosen in the
            // accept view.
            Assert.True(offers.AcceptOfferButton.isEnabled);
            offers.AcceptOffer();
            window.TradeAcceptSelection.CardPartSelected(Item<CardPartDetailViewModel>(window, c => c.Card = parts.GetCard(802)));
            window.AcceptOffer();
            // The second trade popup confirms the acceptance.
            Assert.True(game.RunUntil(() => popups.Count == 2));
            Game.Click(popups[1]);
            Assert.True(game.RunUntil(() => events.OfType<TradeOfferAcceptedMessage>().Any()), string.Join("\n", game.Errors));
            // After the trade the player holds one 803 part and no 802 part, the balance has
            // dropped by 50, the trades statistic is 1, and no offers remain on the server.
            Assert.Equal(1, parts.GetCard(803).Count);
            Assert.Equal(0, parts.GetCard(802).Count);
            Assert.Equal(balance - 50, state.Balance);
            Assert.Equal(1f, game.OnServer(s => s.Statistics["trades"]));
            Assert.Empty(state.TradeOffers);

            // the zebra part, in the free slot, for the tiger part, to Ben
            window.PartsOverview.CardPartSelected(Item<CardPartDetailViewModel>(window, c => c.Card = parts.GetCard(803)));
            window.ShowTradeSlotSelection();
            Assert.True(game.RunUntil(() => events.OfType<TradeSlotsChangedMessage>().Any()));
            // With a page size of 1, the table's only cell is bound to the single trade slot.
            var slot = window.SlotSelection.PagedListConfig.Table.GetComponentInChildren<TradeSlotViewModel>();
            Assert.Same(trade.TradeSlots.Single(), slot.TradeSlot);
            window.SlotSelection.SlotSelected(slot.gameObject);
            // Part 803 is offered in the slot, requesting part 802, to Ben.
            window.TradeSelection.CardPartSelected(Item<CardPartSelectionViewModel>(window, c => c.Card = parts.GetCard(802)));
            window.ShowTradePartnerSelection();
            window.TradePartnerSelection.FriendSelected(Item<TradeFriendViewModel>(window, c => c.Friend = ben));
            window.Trade();
            Assert.True(game.RunUntil(() => popups.Count == 3));
            Game.Click(popups[2]);
            Assert.True(game.RunUntil(() => events.OfType<TradeOfferInserted>().Any()), string.Join("\n", game.Errors));
            // Inserting the offer removes the 803 part from the server inventory and records Ben's
            // user id on the slot's offer.
            Assert.Equal(0, state.CardParts[803]);
            Assert.Equal(ben.UserId, (int)state.TradeSlots.Single()["_offer"]["user_id"]);

            // The count is taken first, so the wait below sees a slots message that arrives after
            // the overview is shown.
            var shown = events.OfType<TradeSlotsChangedMessage>().Count();
            window.ShowTradeSlotsOverview();
            Assert.True(game.RunUntil(() => events.OfType<TradeSlotsChangedMessage>().Count() > shown));
            Assert.Equal(803, slot.TradeSlot.Offer.Offer.Id);
            // Cancelling requires confirmation by the fourth trade popup; afterwards part 803 is
            // back on both server and client and the slot's offer is null.
            window.SlotSelection.CancelOffer(slot.gameObject);
            Assert.True(game.RunUntil(() => popups.Count == 4));
            Game.Click(popups[3]);
            Assert.True(game.RunUntil(() => events.OfType<TradeOfferCanceledMessage>().Any()));
            Assert.Equal(1, state.CardParts[803]);
            Assert.Equal(1, parts.GetCard(803).Count);
            Assert.Null(state.TradeSlots.Single()["_offer"]);
            Assert.Empty(game.Errors);
        }

        // Complete a part set for premium and redeem it for its card in the parts overview; redeeming too few parts is refused.
        [Fact]
        public void CardParts_RedeemNeedsAFullSetAndCompleteBuysIt()
        {
            using var game = new Game().Started();
            var parts = game.Service<ICardPartManager>();
            var cards = game.Service<ICardManager>();
            var state = game.Server.State;
            var popups = game.Popups();
            var redeemed = new List<CardRedeemedMessage>();
            game.Bus.Subscribe<CardRedeemedMessage>(redeemed.Add);
            var answered = 0;
            // Counts only the messages that end a wait, which means one per answered request.
            game.Bus.Subscribe<ToggleWaitingForResponseMessage>(m => answered += m.ShowElements ? 0 : 1);
            var tigers = state.CountOf(801);

            // With a single 802 part the redeem is confirmed, but the answer gives no card: part
            // and card counts stay unchanged.
            parts.RedeemCard(802);
            Assert.True(game.RunUntil(() => popups.Count == 1));
            Game.Click(popups[0]);
            Assert.True(game.RunUntil(() => answered == 1));
            Assert.Empty(redeemed);
            Assert.Equal(1, state.CardParts[802]);
            Assert.Equal(tigers, state.CountOf(801));

            // in the TradeWindow's parts overview the player picks the part: it can be completed, not yet redeemed
            var premium = state.Premium;
            var overview = OpenTradeWindow().PartsOverview;
            overview.CardPartSelected(Item<CardPartDetailViewModel>(overview, c => c.Card = parts.GetCard(802)));
            // An incomplete set can be completed but cannot yet be redeemed.
            Assert.True(overview.CompleteButton.isEnabled);
            Assert.False(overview.RedeemButton.isEnabled);
            overview.CompleteCard();
            Assert.True(game.RunUntil(() => popups.Count == 2));
            Game.Click(popups[1]);
            // Completion raises the part count to 3 at a cost of 1 premium.
            Assert.True(game.RunUntil(() => parts.GetCard(802).Count == 3), string.Join("\n", game.Errors));
            Assert.Equal(premium - 1, state.Premium);

            // The Redeem button enables once the set is full; redeeming uses all 3 parts and adds
            // one card 801 on both server and client.
            Assert.True(game.RunUntil(() => overview.RedeemButton.isEnabled));
            overview.RedeemCard();
            Assert.True(game.RunUntil(() => popups.Count == 3));
            Game.Click(popups[2]);
            Assert.True(game.RunUntil(() => redeemed.Count == 1));
            Assert.Equal(0, parts.GetCard(802).Count);
            Assert.Equal(tigers + 1, state.CountOf(801));
            Assert.Equal(tigers + 1, cards.GetCard(801).Count);
            Assert.Empty(game.Errors);
        }
    
        // A friend's gift arrives as a popup and reaches the cards; of a level-up card choice the chosen card is given.
        [Fact]
        public void Gifts_ReceivedAndLevelUpCardChosen()
        {
            using var game = new Game().Started();
            var cards = game.Service<ICardManager>();
            var notifications = game.Service<IBackendNotificationManager>();
            var state = game.Server.State;
            var popups = game.Popups();
            // Counts of cards 402 and 102 before the gift and the card choice.
            int benches = state.CountOf(402), zebras = state.CountOf(102);

            // The server sends Anna's gift of card 402 and a choice among 101, 102 and 401, giving
            // two popups.
            game.OnServer(s => { s.ReceiveGift("Anna", 402); s.OfferCardChoice(101, 102, 401); });
            Assert.True(game.RunUntil(() => popups.Count == 2), string.Join("\n", game.Errors));
            var gift = popups.Select(p => p.Data).OfType<FriendGiftReceivedNotificationData>().Single();
            Assert.Equal("Anna", gift.Gifts.Single().Username);
            Assert.Equal(402, gift.Gifts.Single().Card.Id);
            // closing the gift popup: fetched, then its close handler
            notifications.SetNotificationFetched(gift.Id);
            gift.OnClose(new Game.Shown(gift));
            Assert.True(game.RunUntil(() => cards.GetCard(402).Count == benches + 1));

            // the player picks the zebra in the choice popup (OnCardSelected), which closes it
            var choice = popups.Select(p => p.Data).OfType<FriendGiftNotificationData>().Single();
            var zebra = choice.Cards.Single(c => c.Id == 102);
            var popup = new UnityEngine.GameObject().AddComponent<FriendGiftNotification>();
            // The card the player picked is set on a new popup component through reflection.
            typeof(FriendGiftNotification).GetProperty("SelectedCard").SetValue(popup, zebra);
            // The fetch carries the chosen card id as its "card" parameter.
            notifications.SetNotificationFetched(choice.Id, new Dictionary<string, object> { { "card", zebra.Id } });
            choice.OnClose(popup);
            // Checked without running the game, so the client card count rises as soon as the
            // close handler runs.
            Assert.Equal(zebras + 1, cards.GetCard(102).Count);
            // Both notifications are cleared on the server, and each card has been added exactly
            // once there.
            Assert.True(game.RunUntil(() => game.OnServer(s => !s.Notifications.Any())));
            Assert.Equal(zebras + 1, state.CountOf(102));
            Assert.Equal(benches + 1, state.CountOf(402));
            Assert.Empty(game.Errors);
        }
    }
}
