/*
 * Tests for changing the park by input: placing cards and paths, moving, flipping and removing
 * entities through the context menu, extending an enclosure, filling it with an animal and fodder,
 * meeting a mini task, and the rules that refuse a placement, a removal or an unpaid refill. Each
 * test boots a fresh game from a server state it may seed first, and waits for ParkMessage. It
 * then builds the scene objects the input modes use (placement buttons, context menu, drag-drop
 * cursor) from plain GameObjects. Finally it injects cells and confirms, runs the game until the
 * server state and the client agree, and asserts that the game logged no errors.
 */
using System.Linq;
using Assets.Scripts.ViewModels;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Quatatia.Tests
{
    /// <summary>
    /// Every test boots its own game, so seeded counts such as the two copies of card 401 are read
    /// fresh in each test and never carried over from another.
    /// </summary>
    public class ParkPlacementTests
    {
        // Boots and waits for the complete park.
        private static Game Boot(System.Action<GameServer.GameState> seed = null)
        {
            var game = new Game();
            // The seed changes the server state before Started, so the park the client loads
            // already holds those changes.
            if (seed != null) game.OnServer(seed);
            bool loaded = false;
            // The subscription is made before Started, so a ParkMessage sent in the first frames
            // is still seen.
            game.Bus.Subscribe<ParkMessage>(each => loaded = true);
            // the park is complete (paths, entities, enclosure contents) once ParkMessage is out
            Assert.True(game.Started().RunUntil(() => loaded), "park not loaded");
            return game;
        }

        /// <summary>
        /// First throws if the id is not among the shop cards, which makes a wrong id fail the test
        /// at once.
        /// </summary>
        private static ICard Card(Game game, int id) => game.Service<ICardManager>().GetShopCards().First(each => each.Id == id);

        /// <summary>
        /// The server's owned count, checked next to ICard.Count so that both sides must agree.
        /// </summary>
        private static int ServerCount(Game game, int cardId) => game.OnServer(s => s.CountOf(cardId));

        // Starts a card placement and runs until it has started: at the end of its first frame it takes the
        // entity's cell as the touched one and shows its move arrows.
        private static void StartPlacement(Game game, CardPlacementInputmode mode)
        {
            var started = false;
            // The using block ends the subscription once the mode has started, so later placements
            // in the same test do not set the flag; the sender check ignores move arrows shown for
            // any other mode.
            using (game.Bus.Subscribe<ShowMoveArrowsMessage>(each => started |= each.Sender == mode))
            {
                game.Service<IInputManager>().StartInputMode(mode);
                // Only after this does the mode hold the entity's cell, so InjectCurrentCell and
                // confirm are not called earlier.
                Assert.True(game.RunUntil(() => started, 10), "placement not started");
            }
        }

        // A card from the card bar/shop is placed (CardBar/ShopWindow start CardPlacementInputmode; the
        // placement button confirms with SMInputModeStopByOK).
        [Fact]
        public void PlacingACard_CreatesTheEntityOnTheServerAndInThePark()
        {
            using var game = Boot();
            var input = game.Service<IInputManager>();
            var buttons = PlacementButtons();
            var card = Card(game, 401);
            // The mode creates the entity it places; the test reads it back afterwards as
            // mode.Entity.
            var mode = new CardPlacementInputmode(card, game.Service<IFactoryManager>(), false, false, true);
            StartPlacement(game, mode);
            // (70, 70) is free ground; the server entity is then looked for at X 70 and Y 70.
            input.InjectCurrentCell(Cell.GetCell(70, 70));
            buttons.ConfirmInputMode();

            // Waits for both sides: the server's decoration at (70, 70) and the client's count of
            // card 401 dropping from two to one. On timeout the message lists the game's errors.
            Assert.True(game.RunUntil(() => game.OnServer(s => s.Park.Entities.Any(e => e.Kind == "decorations" && e.X == 70 && e.Y == 70)) && card.Count == 1, 10), string.Join("\n", game.Errors));
            Assert.Equal(1, ServerCount(game, 401));
            // Placed shows that the mode has finished and the entity stays in the park.
            Assert.Equal(GameEntityState.Placed, mode.Entity.CurrentState);
            Assert.Contains(game.Own.EntityManager.GetEntities(), e => e == mode.Entity);
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // A path card lays a 2x2 path block; the "…none" path card clears one (PathPlacementInputMode).
        [Fact]
        public void PlacingAndRemovingPaths_ChangesTheServerPathsAndTheGround()
        {
            using var game = Boot();
            var input = game.Service<IInputManager>();
            var buttons = PlacementButtons();
            var paths = game.Own.PathManager;
            var sand = Card(game, 601);

            // the mode CardBar starts for a path card; its confirm button is off over the snack bar
            input.StartInputMode(new PathPlacementInputMode(sand));
            // (80, 80) lies under the snack bar, so the buttons are shown but confirm stays off.
            input.InjectCurrentCell(Cell.GetCell(80, 80));
            Assert.True(buttons.gameObject.activeSelf && !buttons.ConfirmEnabled);
            // (70, 66) is free ground, and the 2x2 path block is laid from there.
            input.InjectCurrentCell(Cell.GetCell(70, 66));
            Assert.True(buttons.ConfirmEnabled);
            buttons.ConfirmInputMode();
            Assert.True(game.RunUntil(() => sand.Count == 1, 10), string.Join("\n", game.Errors));
            // The server keys paths by half the cell coordinates: cells (70, 66) to (71, 67) all
            // fall under key (35, 33).
            Assert.Equal(1, game.OnServer(s => s.Park.Paths[(35, 33)]));
            // (71, 67) is the far corner of the block, so it shows that the whole 2x2 block took
            // the sand card.
            Assert.Equal(601, paths.GetPathCardId(Cell.GetCell(71, 67)));

            // Card 603 clears a path. Placed on the entrance path at (74, 60), it must remove
            // server key (37, 30), which is half of 74 and 60.
            input.StartInputMode(new PathPlacementInputMode(Card(game, 603)));
            input.InjectCurrentCell(Cell.GetCell(74, 60));
            Assert.True(buttons.ConfirmEnabled);
            buttons.ConfirmInputMode();
            Assert.True(game.RunUntil(() => game.OnServer(s => !s.Park.Paths.ContainsKey((37, 30))), 10), string.Join("\n", game.Errors));
            // GetPathCardId gives 0 for a cell with no path.
            Assert.Equal(0, paths.GetPathCardId(Cell.GetCell(74, 60)));
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // The drag-and-drop cursor as the HUD has it, with its card bar.
        private static void DragDropCursorOfTheScene()
        {
            var cursor = new GameObject("DragDropCursor");
            // The object stays inactive while its fields are filled, so Unity runs the components'
            // Awake and OnEnable only after DragDropIcon, UICamera and CardBar are set, at
            // SetActive(true).
            cursor.SetActive(false);
            var dragDrop = cursor.AddComponent<DragDropCursor>();
            dragDrop.DragDropIcon = cursor.AddComponent<UISprite>();
            dragDrop.UICamera = cursor.AddComponent<Camera>();
            var cardBarObject = new GameObject("CardBar");
            // The card bar object is never activated here; only its CardBar and SwipeListConfig
            // components are wanted.
            cardBarObject.SetActive(false);
            dragDrop.CardBar = cardBarObject.AddComponent<CardBar>();
            dragDrop.CardBar.CardScrollViewConfig = cardBarObject.AddComponent<SwipeListConfig>();
            cursor.SetActive(true);
        }

        // The placement buttons as their scene has them; the input mode gets them when it starts.
        private static PlacementButtonProvider PlacementButtons()
        {
            var go = new GameObject("PlacementButtons");
            // Kept inactive until all three buttons and the camera are assigned, for the same
            // reason as the drag-drop cursor.
            go.SetActive(false);
            var buttons = go.AddComponent<PlacementButtonProvider>();
            buttons.GameCam = new GameObject("GameCam").AddComponent<Camera>();
            buttons.ConfirmButton = PlacementButton(go);
            buttons.CancelButton = PlacementButton(go);
            buttons.FlipButton = PlacementButton(go);
            go.SetActive(true);
            return buttons;
        }

        private static PlacementButton PlacementButton(GameObject parent)
        {
            var button = new GameObject("Button").AddComponent<PlacementButton>();
            // Parented under the provider's object, so the button is activated with it when
            // go.SetActive(true) runs.
            button.transform.parent = parent.transform;
            button.Button = button.gameObject.AddComponent<UIButton>();
            button.IconActive = new GameObject("Active").AddComponent<UISprite>();
            button.IconInactive = new GameObject("Inactive").AddComponent<UISprite>();
            return button;
        }

        // The context menu as its scene has it: remove, move and flip are the first three of its button slots.
        private static ContextMenuBase ContextMenu()
        {
            var go = new GameObject("ContextMenu");
            go.SetActive(false);
            var menu = go.AddComponent<ContextMenuBase>();
            menu.GameCam = new GameObject("GameCam").AddComponent<Camera>();
            menu.Image = Image();
            menu.AnimalImage = Image();
            // Six slots. Tests pick slots by index, relying on remove, move and flip being slots
            // 0, 1 and 2.
            menu.Buttons = Enumerable.Range(0, 6).Select(each =>
            {
                var button = new GameObject("Button" + each).AddComponent<ContextMenuButton>();
                button.Button = button.gameObject.AddComponent<UIButton>();
                button.ToolTip = button.gameObject.AddComponent<ToolTip>();
                // The progress bar is a separate object that is not parented to the button.
                button.ProgressBar = new GameObject("Progress");
                button.ProgressBarFill = button.ProgressBar.AddComponent<UISprite>();
                return button;
            }).ToArray();
            go.SetActive(true);
            return menu;
        }

        private static CardImage Image()
        {
            var image = new GameObject("Image").AddComponent<CardImage>();
            image.Container = image.gameObject.AddComponent<UIWidget>();
            return image;
        }

        private static void Click(ContextMenuBase menu, GameEntity entity, int slot)
        {
            // The menu is shown for the entity before the click, so the clicked slot acts on that
            // entity.
            menu.Show(entity, entity.Spatial.Cell);
            menu.Buttons[slot].Clicked();
        }

        // Move, flip and remove a flower bed from its context menu (MoveEntityInputMode, CommitEntityRemoval).
        [Fact]
        public void ContextMenu_MovesFlipsAndRemovesAnEntity()
        {
            using var game = Boot();
            var input = game.Service<IInputManager>();
            var buttons = PlacementButtons();
            var menu = ContextMenu();
            // The flower bed at (80, 70). Its server record is found by the same coordinates, and
            // later reads of onServer.X and Flipped go through OnServer.
            var bed = game.Own.EntityManager.GetEntities().First(each => each.HasModule<DecorationDataProvider>() && each.Spatial.Cell == Cell.GetCell(80, 70));
            var onServer = game.OnServer(s => s.Park.Entities.First(each => each.Kind == "decorations" && each.X == 80 && each.Y == 70));

            // Slot 1 is move: it starts a move, which is aimed at (70, 70) and confirmed with the
            // placement buttons.
            Click(menu, bed, 1);
            input.InjectCurrentCell(Cell.GetCell(70, 70));
            buttons.ConfirmInputMode();
            // After the move, the server record's X is 70 and the bed is back in the Selected
            // state.
            Assert.True(game.RunUntil(() => game.OnServer(s => onServer.X) == 70 && bed.CurrentState == GameEntityState.Selected, 10), string.Join("\n", game.Errors));
            Assert.Equal(Cell.GetCell(70, 70), bed.Spatial.Cell);

            // Slot 2 is flip. Confirming without a new cell leaves the bed at (70, 70) and sets
            // Flipped on both sides.
            Click(menu, bed, 2);
            buttons.ConfirmInputMode();
            Assert.True(game.RunUntil(() => game.OnServer(s => onServer.Flipped), 10), string.Join("\n", game.Errors));
            Assert.True(bed.Spatial.Flipped);

            var card = Card(game, 401);
            // Slot 0 removes the bed. Its card comes back, so card 401 goes from the two in hand
            // to three.
            Click(menu, bed, 0);
            Assert.True(game.RunUntil(() => card.Count == 3, 10), string.Join("\n", game.Errors));
            Assert.DoesNotContain(onServer, game.OnServer(s => s.Park.Entities.ToList()));
            Assert.Equal(3, ServerCount(game, 401));
            Assert.DoesNotContain(bed, game.Own.EntityManager.GetEntities());
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // "extend" in the enclosure's context menu opens the shop on the attachment card; placed, it grows the
        // enclosure by a 4x4 block (EnclosureDataProvider.OnExpand, ShopWindow.OnPlaceClicked, EnclosureExtensionPlacementInputMode).
        [Fact]
        public void ExtendingAnEnclosure_GrowsItOnTheServerAndInThePark()
        {
            using var game = Boot();
            var input = game.Service<IInputManager>();
            var buttons = PlacementButtons();
            var card = Card(game, 202);
            // The enclosure at (58, 58); its server record is matched by X alone.
            var enclosure = game.Own.EntityManager.GetEntities().First(each => each.HasModule<EnclosureDataProvider>() && each.Spatial.Cell == Cell.GetCell(58, 58));
            var onServer = game.OnServer(s => s.Park.Entities.First(each => each.Kind == "enclosures" && each.X == 58));

            Navigate navigate = null;
            // The extend button does not open the shop itself but sends Navigate. Its WindowAction
            // is caught here and handed to the shop that ShopJobTests builds.
            game.Bus.Subscribe<Navigate>(each => navigate = each);
            var menu = ContextMenu();
            menu.Show(enclosure, enclosure.Spatial.Cell);
            menu.Buttons.First(each => each.Config != null && each.Config.Icon == "b_enclosures_upgrade_n").Clicked();
            var shop = ShopJobTests.OpenShop((ShopWindowAction)navigate.WindowAction);
            // The shop must have selected the attachment card 202 before Place is pressed.
            Assert.True(game.RunUntil(() => shop.CardSelection.GetComponent<CardViewModel>().Card == card, 10), string.Join("\n", game.Errors));
            shop.OnPlaceClicked(null);
            // Place starts the extension mode, not an ordinary card placement.
            Assert.IsType<EnclosureExtensionPlacementInputMode>(input.GetCurrentInputMode());
            // (62, 58) is four cells right of the enclosure's cell, where the new block joins it.
            input.InjectCurrentCell(Cell.GetCell(62, 58));
            Assert.True(buttons.ConfirmEnabled);
            buttons.ConfirmInputMode();

            // Done when the single card 202 is used up and the server counts one attachment.
            Assert.True(game.RunUntil(() => card.Count == 0 && game.OnServer(s => (int)onServer.Extra["attachement_count"]) == 1, 10), string.Join("\n", game.Errors));
            // 32 cells: the 16 of the new 4x4 block plus the 16 the enclosure held before.
            Assert.Equal(32, enclosure.Spatial.OccupiedCells.Count);
            Assert.Equal(0, ServerCount(game, 202));
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        /// <summary>
        /// The feeder is found by its fixed position (59, 61) inside the enclosure, both in seeds
        /// and in later server reads.
        /// </summary>
        private static GameServer.Entity Feeder(GameServer.GameState state) => state.Park.Entities.First(each => each.Kind == "enclosureObjects" && each.X == 59 && each.Y == 61);

        // An animal card placed inside an enclosure joins it; a fodder card dragged onto the enclosure refills
        // its empty feeder (CardPlacementInputmode.SetEnclosures, DragDropManager, EnclosureContainerModule.OnDragDrop).
        [Fact]
        public void EnclosureContents_ALionIsPlacedInsideAndFodderDroppedOnItRefillsTheFeeder()
        {
            // the enclosure holds only its empty feeder: room for one lion
            using var game = Boot(state =>
            {
                // An empty feeder gives the fodder drop something to refill, and removing every
                // animal leaves room for the lion.
                Feeder(state).Extra["charges"] = 0;
                state.Park.Entities.RemoveAll(each => each.Kind == "animals");
            });
            var input = game.Service<IInputManager>();
            var buttons = PlacementButtons();
            var enclosure = game.Own.EntityManager.GetEntities().First(each => each.HasModule<EnclosureDataProvider>() && each.Spatial.Cell == Cell.GetCell(58, 58));
            // The enclosure's id, which the server's animal record must carry as EnclosureId once
            // the lion joins.
            var encId = enclosure.GetModule<EnclosureDataProvider>().Id;

            // the scene's parent of the entity objects, asked for enclosures when an animal starts on no free spot
            new GameObject("Entities").AddComponent<GameEntityCollector>();
            // Card 101 is the lion, placed at (59, 59), a cell inside the enclosure.
            var lion = new CardPlacementInputmode(Card(game, 101), game.Service<IFactoryManager>(), false, false, true);
            StartPlacement(game, lion);
            input.InjectCurrentCell(Cell.GetCell(59, 59));
            Assert.True(buttons.ConfirmEnabled);
            buttons.ConfirmInputMode();
            Assert.True(game.RunUntil(() => game.OnServer(s => s.Park.Entities.Any(e => e.Kind == "animals" && e.EnclosureId == encId && e.X == 59)), 10), string.Join("\n", game.Errors));
            // On the client, joining means the placed entity is among the enclosure's contained
            // units.
            Assert.Contains(lion.Entity, enclosure.GetModule<EnclosureContainerModule>().ContainedUnits);

            // The cursor object has to exist before DoDragDrop starts a drag.
            DragDropCursorOfTheScene();

            var fodder = Card(game, 303);
            // In Charge mode, a card dropped on an enclosure refills an object inside it.
            game.Service<DragDropManager>().DoDragDrop(fodder, DragDropMode.Charge);
            input.InjectCurrentCell(Cell.GetCell(60, 59));
            // The release over (60, 59), an enclosure cell, ends the drag. The card count is
            // already 0 right after, before the server answers.
            input.InjectUp(Cell.GetCell(60, 59));
            Assert.Equal(0, fodder.Count);
            // The feeder is taken as the first contained unit with a ChargeModule.
            var feeder = enclosure.GetModule<EnclosureContainerModule>().ContainedUnits.First(each => each.HasModule<ChargeModule>()).GetModule<ChargeModule>();
            // Ten charges after the refill from zero, on the server and in the client module.
            Assert.True(game.RunUntil(() => game.OnServer(s => (int)Feeder(s).Extra["charges"]) == 10 && feeder.Charges == 10, 10), string.Join("\n", game.Errors));
            Assert.Equal(0, fodder.Count);
            Assert.Equal(0, ServerCount(game, 303));
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // A quick drag: fodder released over the enclosure before any hover update of that drag still refills
        // its feeder, though an earlier drag ended elsewhere (DragDropManager.DragDropDragMode.SetDown).
        [Fact]
        public void FodderReleasedOnTheEnclosureWithoutHover_RefillsTheFeeder()
        {
            // Only the feeder is emptied; the lion stays in the enclosure.
            using var game = Boot(state => Feeder(state).Extra["charges"] = 0);
            var input = game.Service<IInputManager>();
            DragDropCursorOfTheScene();
            var fodder = Card(game, 303);
            var dragDropManager = game.Service<DragDropManager>();

            dragDropManager.DoDragDrop(fodder, DragDropMode.Charge);
            // The first drag ends on (70, 70), outside the enclosure, so nothing is refilled and
            // the single card stays in hand.
            input.InjectCurrentCell(Cell.GetCell(70, 70));
            input.InjectUp(Cell.GetCell(70, 70));
            Assert.Equal(1, fodder.Count);
            // The second drag gets no InjectCurrentCell, so the release cell is the only position
            // this drag ever sees.
            dragDropManager.DoDragDrop(fodder, DragDropMode.Charge);
            input.InjectUp(Cell.GetCell(60, 59));

            Assert.True(game.RunUntil(() => game.OnServer(s => (int)Feeder(s).Extra["charges"]) == 10, 10), string.Join("\n", game.Errors));
            Assert.Equal(0, fodder.Count);
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // A mini task: the task to build an animal of a rarity ("buildnew:animal:uncommon:1")
        // is met when the player places a lion, an uncommon animal.
        [Fact]
        public void PlacingAnAnimal_FinishesTheMiniTaskForItsRarity()
        {
            using var game = Boot(state =>
            {
                state.Park.Entities.RemoveAll(each => each.Kind == "animals");
                // User task 12 points to mini task 3 through task_id and starts with no progress.
                state.MiniTasks.Add(new JObject { ["id"] = 3, ["task"] = "buildnew:animal:uncommon:1", ["category"] = "care", ["xp"] = 20, ["importance"] = 1, ["condition"] = "", ["name"] = "buildnew", ["image"] = "care" });
                state.UserTasks.Add(new JObject { ["id"] = 12, ["count"] = 0, ["progress"] = 0, ["task_id"] = 3 });
            });
            var done = new List<MiniTaskDoneMessage>();
            game.Bus.Subscribe<MiniTaskDoneMessage>(done.Add);
            // GetUserTasks can be null until the tasks are loaded, hence the ?. and the comparison
            // with true.
            Assert.True(game.RunUntil(() => game.Service<IMiniTaskManager>().GetUserTasks()?.Any(each => each.Id == 12) == true), "no task");
            // As in the enclosure test, the lion's placement needs the scene's entity collector.
            new GameObject("Entities").AddComponent<GameEntityCollector>();
            var buttons = PlacementButtons();
            StartPlacement(game, new CardPlacementInputmode(Card(game, 101), game.Service<IFactoryManager>(), false, false, true));
            game.Service<IInputManager>().InjectCurrentCell(Cell.GetCell(59, 59));
            buttons.ConfirmInputMode();

            Assert.True(game.RunUntil(() => done.Any(each => each.Task.Id == 12), 10), string.Join("\n", game.Errors));
            // Once met, the task is gone from the server's user tasks.
            Assert.DoesNotContain(game.OnServer(s => s.UserTasks.ToList()), each => (int)each["id"] == 12);
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // Rule: a card cannot be placed on a cell that another entity occupies or a path blocks; the confirm
        // button stays disabled and confirming anyway sends nothing.
        [Fact]
        public void Placement_OnAnOccupiedOrPathCell_IsRefused()
        {
            using var game = Boot();
            var input = game.Service<IInputManager>();
            var buttons = PlacementButtons();
            var card = Card(game, 401);
            // The server's entity count before the attempt, to show that nothing is created.
            var entities = game.OnServer(s => s.Park.Entities.Count);
            StartPlacement(game, new CardPlacementInputmode(card, game.Service<IFactoryManager>(), false, false, true));

            // Both cells are refused, and ConfirmEnabled is checked right after each injection.
            input.InjectCurrentCell(Cell.GetCell(80, 80));   // the snack bar
            Assert.False(buttons.ConfirmEnabled);
            input.InjectCurrentCell(Cell.GetCell(74, 60));   // the path from the entrance
            Assert.False(buttons.ConfirmEnabled);
            // After a short run the UIButton itself must also be disabled, not just the provider's
            // flag.
            game.RunUntil(() => false, 0.1);
            Assert.False(buttons.ConfirmButton.isEnabled);
            // Confirming anyway must send nothing: after half a second the server's entity count
            // and card 401's count of two are unchanged.
            buttons.ConfirmInputMode();
            game.RunUntil(() => false, 0.5);

            Assert.Equal(entities, game.OnServer(s => s.Park.Entities.Count));
            Assert.Equal(2, ServerCount(game, 401));
            Assert.Equal(2, card.Count);
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // Rule: removing an enclosure gives back its card and the cards of the lion and feeder inside it.
        [Fact]
        public void RemovingAnEnclosure_RefundsItsCardAndTheCardsOfItsContents()
        {
            using var game = Boot();
            var enclosure = game.Own.EntityManager.GetEntities().First(each => each.HasModule<EnclosureDataProvider>() && each.Spatial.Cell == Cell.GetCell(58, 58));
            var contents = enclosure.GetModule<EnclosureContainerModule>().ContainedUnits.ToList();
            // The enclosure holds exactly two units, the lion and the feeder.
            Assert.Equal(2, contents.Count);

            // Slot 0 is remove.
            Click(ContextMenu(), enclosure, 0);

            // Cards 201, 101 and 301 for the enclosure and its two contents; each must rise to
            // three on both sides.
            var cards = new[] { 201, 101, 301 }.Select(id => Card(game, id)).ToList();
            Assert.True(game.RunUntil(() => cards.All(each => each.Count == 3), 10), string.Join("\n", game.Errors));
            Assert.All(new[] { 201, 101, 301 }, id => Assert.Equal(3, ServerCount(game, id)));
            // The enclosure, animal and enclosure object records are all gone from the server.
            Assert.DoesNotContain(game.OnServer(s => s.Park.Entities.ToList()), each => each.Kind == "enclosures" || each.Kind == "animals" || each.Kind == "enclosureObjects");
            Assert.DoesNotContain(game.Own.EntityManager.GetEntities(), each => each == enclosure || contents.Contains(each));
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // Rule: an enclosure whose breeding runs (since before login) cannot be removed: its remove button is off.
        [Fact]
        public void RemovingAnEnclosure_IsRefusedWhileItBreeds()
        {
            using var game = Boot(state =>
            {
                // Breeding slot 0 is made a running breeding in the park's first enclosure that
                // completes in an hour, so it is already running when the client logs in.
                var slot = state.BreedingSlots[0];
                slot["breeding_id"] = 900; slot["card_id"] = 101; slot["fodder"] = false; slot["finished"] = false; slot["breeding_prob"] = 30;
                slot["enclosure_instance_id"] = state.Park.Entities.First(each => each.Kind == "enclosures").Id;
                slot["_completes"] = System.DateTime.UtcNow.AddHours(1);
            });
            var entities = game.OnServer(s => s.Park.Entities.Count);
            var enclosure = game.Own.EntityManager.GetEntities().First(each => each.HasModule<EnclosureDataProvider>());
            var menu = ContextMenu();

            // The click on remove must do nothing. After half a second, the button is checked as
            // disabled and the entity count is checked as unchanged.
            Click(menu, enclosure, 0);
            game.RunUntil(() => false, 0.5);
            Assert.False(menu.Buttons[0].Button.isEnabled);
            Assert.Equal(entities, game.OnServer(s => s.Park.Entities.Count));
            Assert.Contains(enclosure, game.Own.EntityManager.GetEntities());
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // Rule: the premium refill of an empty feeder (its context menu button, RechargeEnclosureObjectRequest) is
        // paid only when the balance covers the fee; otherwise it is refused before any server call.
        [Theory]
        [InlineData(50, true)]
        [InlineData(0, false)]
        public void Refill_IsPaidOnlyWhenTheBalanceCoversIt(int premium, bool refilled)
        {
            using var game = Boot(state =>
            {
                Feeder(state).Extra["charges"] = 0;
                // The refill costs one premium: with 50 it goes through, and with 0 it is refused.
                state.Premium = premium;
            });
            var popups = game.Popups();
            bool failed = false;
            // A PaymentFailMessage for this response marks the refusal, and it must appear exactly
            // when no refill happens.
            game.Bus.Subscribe<GalsaNia.Quatatia.Payment.Messages.PaymentFailMessage<RechargeEnclosureObjectResponse>>(each => failed = true);
            var feeder = game.Own.EntityManager.GetEntities().First(each => each.HasModule<ChargeModule>());
            var menu = ContextMenu();
            menu.Show(feeder, feeder.Spatial.Cell);
            // The recharge button is found by its label rather than by slot index.
            menu.Buttons.First(each => each.Config != null && each.Config.Label == "recharge").Clicked();

            // Both cases open a popup, and only the paid case answers it.
            Assert.True(game.RunUntil(() => popups.Any(), 10), string.Join("\n", game.Errors));
            if (refilled)
            {
                // the confirmation popup's "yes"
                Game.Click(popups.Last());
                // Clicking the last popup's first button confirms the purchase; the client then
                // shows ten charges.
                Assert.True(game.RunUntil(() => feeder.GetModule<ChargeModule>().Charges == 10, 10), string.Join("\n", game.Errors));
            }
            else
            {
                // No click is made; half a second passes to show that no refill arrives.
                game.RunUntil(() => false, 0.5);
                Assert.Equal(0, feeder.GetModule<ChargeModule>().Charges);
            }
            Assert.Equal(!refilled, failed);
            Assert.Equal(refilled ? 10 : 0, game.OnServer(s => (int)Feeder(s).Extra["charges"]));
            // One premium is taken only when the refill happens, on the server and in the shown
            // balance.
            Assert.Equal(refilled ? premium - 1 : premium, game.OnServer(s => s.Premium));
            Assert.Equal(refilled ? premium - 1 : premium, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }
    }
}
