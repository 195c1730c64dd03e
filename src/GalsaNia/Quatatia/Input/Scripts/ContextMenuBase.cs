/*
 * Drives a context menu anchored over a selected entity's grid cell. Show stores the entity and
 * cell and calls Hide to reset. It then fills the pooled Buttons array: first the remove, move and
 * flip base buttons, then configs read by reflection from the entity's IContextMenuButtonProvider
 * modules. Finally it refreshes the header widgets. Every filled slot gets OnButtonClicked, which
 * closes the menu or rebuilds all slots after a click. Removal walks enclosure contents
 * recursively and pauses each execution batch once, resuming them only at the top-level call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Moods;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Input;
using Galsania.Quatatia.WebServices.Batches;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

// ReSharper disable once CheckNamespace
namespace Galsania.Quatatia.Input.Scripts {
    public class ContextMenuBase : MoveToGameObject {

        /// <summary>
        /// Fixed pool of slots. A slot whose Config is null is free, and addButtonToContextMenu
        /// takes the first free one, so the array length caps how many buttons can show.
        /// </summary>
        public ContextMenuButton[] Buttons;
        public UISprite GenderSprite;
        public ToolTip GenderToolTip;
        public CardImage Image;
        public CardImage AnimalImage;
        public UILabel NameLabel;
        public UISprite Smiley;
        public ContextMenuButton SpecialButton;

        private IMessageBus _bus;
        private ICardManager _cardManager;
        /// <summary>
        /// Set together by Show. Hide nulls _entity but leaves _cell at its last value, so code
        /// that reads _cell checks _entity first.
        /// </summary>
        private Cell _cell;
        private GameEntity _entity;
        private InputManager _input;
        private ILocalization _loca;

        /// <summary>
        /// Frees every slot and detaches OnButtonClicked before dropping the entity, so no later
        /// click reaches a stale entity. Awake and Show both run this.
        /// </summary>
        public void Hide() {
            DeinitAllButtons();
            _entity = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Cards sold in the shop open the shop filtered by their type and category. Cards not sold
        /// but owned (Count above zero) open the library instead, and any other card does nothing.
        /// Any exception is swallowed, including a null _entity or First() finding no data
        /// provider, so the click simply has no effect.
        /// </summary>
        public void OnNameClicked() {
            try {
                IGameEntityDataProvider entityData = _entity.GetModules<IGameEntityDataProvider>().First();
                ShopWindowAction shopAction = new ShopWindowAction();
                ICard card = _cardManager.GetCard(entityData.CardId);
                if (card.in_shop) {
                    shopAction.CardId = card.Id;
                    // Baby cards are filtered as CardType.Animal with the card's own category.
                    shopAction.Filter = new CardFilter(card.type == CardType.Baby ? CardType.Animal : card.type,
                        card.category);
                    _bus.Publish(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                        shopAction));
                } else if(!card.in_shop && card.Count > 0){
                    shopAction.CardId = card.Id;
                    shopAction.IsOpenLibrary = true;
                    _bus.Publish(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                        shopAction));
                }
                    

            } catch (Exception) {}
        }

        /// <summary>
        /// Does nothing while the component is disabled. Hide runs first so that reopening on
        /// another entity starts with all slots free before AddButtons refills them.
        /// </summary>
        public void Show(GameEntity entity, Cell cell) {
            if(!enabled)
                return;

            Hide();
            gameObject.SetActive(true);

            _entity = entity;
            _cell = cell;

            AddButtons();

            _bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
        }

        protected void addButtonsToContextMenu(IEnumerable<ContextMenuButtonConfig> configs) {
            foreach (ContextMenuButtonConfig each in configs) {
                addButtonToContextMenu(each);
            }
        }

        /// <summary>
        /// Null configs are ignored. When all slots are taken, an error is logged and the config is
        /// dropped. Assigning Config inside ContextMenuButton also subscribes the config's own
        /// ClickDelegate.
        /// </summary>
        protected void addButtonToContextMenu(ContextMenuButtonConfig config) {
            if (config == null) {
                return;
            }

            ContextMenuButton button =
                Buttons.FirstOrDefault(b => b.Config == null);
            if (button == null) {
                Logger.Log("[ContextMenu]" + "No more buttons available when trying to add another button!",
                    LogLevel.Error);
                return;
            }
            button.Config = config;
            // This is added after the Config setter subscribed ClickDelegate, so on a click the
            // button's own action runs first, and OnButtonClicked then hides or rebuilds the menu.
            button.OnClicked += OnButtonClicked;
        }

        /// <summary>
        /// Clearing Config also unsubscribes each config's ClickDelegate and deactivates the slot.
        /// Removing OnButtonClicked from a slot that never had it does nothing, so this works on
        /// any mix of used and free slots.
        /// </summary>
        protected virtual void DeinitAllButtons() {
            foreach (ContextMenuButton button in Buttons) {
                button.Config = null;
                button.OnClicked -= OnButtonClicked;
            }
        }

        /// <summary>
        /// Grid X maps to world X and grid Y to negative world Z at height 0, e.g. cell (3, 5)
        /// gives (3, 0, -5). With no entity, the menu anchors at the origin.
        /// </summary>
        protected override Vector3 GetWorldPosition() {
            if (_entity == null) {
                return Vector3.zero;
            }

            return new Vector3(_cell.X, 0, -_cell.Y);
        }

        /// <summary>
        /// Adds exactly three configs, in the order remove, move, flip. For each type, the first
        /// matching provider config decides. If Hide is set, a config built from true still
        /// occupies the slot. Otherwise the provider's Enabled flag, localized tooltip and
        /// disabled-click handler are used. A missing config, or null configs, gives an enabled
        /// button with an empty tooltip.
        /// </summary>
        protected virtual void InitBaseButtons(IEnumerable<ContextMenuBaseButtonConfig> configs) {
            // Starting from an empty pool puts the base buttons in the first slots, ahead of
            // module buttons.
            DeinitAllButtons();

            ContextMenuBaseButtonConfig removeButton = null;
            ContextMenuBaseButtonConfig moveButton = null;
            ContextMenuBaseButtonConfig flipButton = null;

            if (configs != null) {
                removeButton =
                    configs.FirstOrDefault(
                        each =>
                            each.Type ==
                            ContextMenuBaseButtonConfig.BaseButtonType.Remove);
                moveButton =
                    configs.FirstOrDefault(
                        each =>
                            each.Type ==
                            ContextMenuBaseButtonConfig.BaseButtonType.Move);
                flipButton =
                    configs.FirstOrDefault(
                        each =>
                            each.Type ==
                            ContextMenuBaseButtonConfig.BaseButtonType.Flip);
            }

            if (removeButton != null) {
                addButtonToContextMenu(removeButton.Hide
                    ? new ContextMenuButtonConfig(true)
                    : new ContextMenuButtonConfig("tt_context_menu_encobject_inventory",
                        "zurückinskartenlager_n",
                        OnRemoveClicked,
                        removeButton.Enabled,
                        _loca.GetString(removeButton.ToolTip), clickWhileDisabledDelegate:removeButton.ClickWhileDisabledDelegate));
            } else {
                addButtonToContextMenu(new ContextMenuButtonConfig("tt_context_menu_encobject_inventory",
                    "zurückinskartenlager_n",
                    OnRemoveClicked,
                    true,
                    String.Empty));
            }

            if (moveButton != null) {
                addButtonToContextMenu(moveButton.Hide
                    ? new ContextMenuButtonConfig(true)
                    : new ContextMenuButtonConfig("tt_context_menu_encobject_move",
                        "verschieben_n",
                        OnMoveClicked,
                        moveButton.Enabled,
                        _loca.GetString(moveButton.ToolTip), clickWhileDisabledDelegate:moveButton.ClickWhileDisabledDelegate));
            } else {
                addButtonToContextMenu(new ContextMenuButtonConfig("tt_context_menu_encobject_move",
                    "verschieben_n",
                    OnMoveClicked,
                    true,
                    String.Empty));
            }

            if (flipButton != null) {
                addButtonToContextMenu(flipButton.Hide
                    ? new ContextMenuButtonConfig(true)
                    : new ContextMenuButtonConfig("tt_context_menu_encobject_flip",
                        "spiegel_n",
                        OnFlipClicked,
                        flipButton.Enabled,
                        _loca.GetString(flipButton.ToolTip), clickWhileDisabledDelegate: flipButton.ClickWhileDisabledDelegate));

            } else {
                addButtonToContextMenu(new ContextMenuButtonConfig("tt_context_menu_encobject_flip",
                    "spiegel_n",
                    OnFlipClicked,
                    true,
                    String.Empty));
            }
        }

        /// <summary>
        /// Resolves services from the global locator, then hides the menu so it stays inactive
        /// until Show. The as-cast leaves _input null if the registered IInputManager is not an
        /// InputManager.
        /// </summary>
        private void Awake() {
            base.Awake();
            IServiceLocator sloc = ServiceLocator.Instance;

            _input = (sloc.GetService<IInputManager>() as InputManager);
            _cardManager = sloc.GetService<ICardManager>();
            _loca = sloc.GetService<ILocalization>();

            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            Hide();
        }

        /// <summary>
        /// Base configs come from the one provider returned by GetModule. Extra configs come from
        /// every provider returned by GetModules. Both methods are found by name through reflection
        /// and invoked with no arguments, so each provider type needs a public parameterless method
        /// with that name, or the call throws.
        /// </summary>
        private void AddButtons() {
            IContextMenuButtonProvider provider = _entity.GetModule<IContextMenuButtonProvider>();

            InitBaseButtons(
                (IEnumerable<ContextMenuBaseButtonConfig>)
                    provider.GetType().GetMethod("GetBaseButtonConfigs").Invoke(provider, new object[] {}));

            // Null modules, null sequences and null configs are all skipped.
            foreach (
                IContextMenuButtonProvider module in
                    _entity.GetModules<IContextMenuButtonProvider>().Where(b => b != null)) {
                IEnumerable<ContextMenuButtonConfig> configResult =
                    (IEnumerable<ContextMenuButtonConfig>)
                        module.GetType().GetMethod("GetButtonConfig").Invoke(module, new object[] {});
                if (configResult == null) {
                    continue;
                }

                addButtonsToContextMenu(configResult.Where(c => c != null));
            }

            RefreshBase();
        }

        /// <summary>
        /// Ignored once the menu is inactive, e.g. when an earlier handler already hid it. A config
        /// with CloseOnClick closes the menu. Any other click rebuilds every slot and the header,
        /// so enabled flags, progress and tooltips show what the click changed.
        /// </summary>
        private void OnButtonClicked(ContextMenuButton button) {
            if (!this.gameObject.activeSelf) {
                // Do nothing if the contextMenu is hidden
                return;
            }

            if (button != null && button.Config != null && button.Config.CloseOnClick) {
                Hide();
            } else {
                DeinitAllButtons();
                AddButtons();
            }
        }

        /// <summary>
        /// Enters the move input mode on the entity and flips it inside that mode, so a flip goes
        /// through the same flow as a move.
        /// </summary>
        private void OnFlipClicked(ContextMenuButton button) {
            if (_entity != null) {
                var input = new MoveEntityInputMode(_entity, false);
                _input.StartInputMode(input);
                input.Flip();
            }
        }

        private void OnMoveClicked(ContextMenuButton button) {
            if (_entity != null) {
                _input.StartInputMode(new MoveEntityInputMode(_entity, false));
            }
        }

        private void OnRemoveClicked(ContextMenuButton button) {
            RemoveEntity(_entity, true);
        }

        /// <summary>
        /// Each of NameLabel, Smiley, SpecialButton and GenderSprite is shown only when the entity
        /// has the matching provider module. Widgets left unassigned are skipped.
        /// </summary>
        private void RefreshBase() {
            if (_entity == null) {
                Hide();
                return;
            }

            IGameEntityDataProvider dataProvider = _entity.GetModules<IGameEntityDataProvider>().FirstOrDefault();
            IContextMenuNameProvider nameProvider = _entity.GetModule<IContextMenuNameProvider>();

            ICard card = null;
            if (dataProvider != null) {
                card = _cardManager.GetCard(dataProvider.CardId);
            }

            if (nameProvider != null && NameLabel != null) {
                NameLabel.text = nameProvider.GetName();
                NameLabel.gameObject.SetActive(true);
            } else if (NameLabel != null) {
                NameLabel.gameObject.SetActive(false);
            }

            // Animals use AnimalImage and all other entities use Image. The unused image is
            // blanked so that a previous entity's picture does not linger when switching between
            // kinds.
            bool isAnimal = _entity.HasModule<AnimalDataProvider>();
            CardImage imgToShow = isAnimal ? AnimalImage : Image;
            CardImage otherImg = isAnimal ? Image : AnimalImage;
            otherImg.ImageName = string.Empty;
            otherImg.Card = null;
            if (imgToShow != null && card != null) {
                imgToShow.ImageName = string.Empty;
                imgToShow.Card = card;
            } else if (imgToShow != null &&
                       _entity.HasModule
                           <IContextMenuImageProvider>()) {
                IContextMenuImageProvider imgProvider = _entity.GetModule<IContextMenuImageProvider>();
                // The scale is raised to MaxScale only while ImageName is assigned, then restored,
                // so the widget keeps its configured scale afterwards.
                float oldScaleX = imgToShow.SpriteScaleX;
                float oldScaleY = imgToShow.SpriteScaleY;
                imgToShow.SpriteScaleX = imgProvider.MaxScale;
                imgToShow.SpriteScaleY = imgProvider.MaxScale;
                imgToShow.Card = null;
                imgToShow.ImageName = imgProvider.ImageName;
                imgToShow.SpriteScaleX = oldScaleX;
                imgToShow.SpriteScaleY = oldScaleY;
            }

            IContextMenuSmileyProvider smileyProvider = _entity.GetModule<IContextMenuSmileyProvider>();
            if (Smiley != null) {
                Smiley.gameObject.SetActive(smileyProvider != null);
                if (smileyProvider != null) {
                    Smiley.spriteName = Smileys.GetSmiley(smileyProvider.GetHappyness());
                    Smiley.Update();
                }
            }

            IContextMenuSpecialButtonProvider specialButtonProvider =
                _entity.GetModule<IContextMenuSpecialButtonProvider>();

            if (SpecialButton != null) {
                SpecialButton.gameObject.SetActive(specialButtonProvider != null);
                if (specialButtonProvider != null) {
                    SpecialButton.Config = specialButtonProvider.GetSpecialButton();
                } else {
                    SpecialButton.Config = null;
                }
            }

            IContextMenuGenderProvider genderProvider = _entity.GetModule<IContextMenuGenderProvider>();
            if (GenderSprite != null) {
                GenderSprite.gameObject.SetActive(genderProvider != null);
                if (genderProvider != null) {
                    GenderSprite.spriteName = AnimalGender.GetIcon(genderProvider.GetGender(),
                        genderProvider.IsBaby());

                    // The key is built from the gender's TypeString, e.g. a TypeString of "male"
                    // gives "tt_context_menu_gender_male".
                    string tooltip = _loca.GetString("tt_context_menu_gender_" + genderProvider.GetGender().TypeString);
                    if (genderProvider.IsBaby()) {
                        string animalName = card.Translation;
                        // A baby without an AdultDate falls back to now, which gives zero
                        // remaining time. For 1 day 5 h 30 min left, days is 1, hours 5 and
                        // minutes 30. The int cast truncates TotalDays, so the hours do not repeat
                        // whole days.
                        DateTime d = _entity.GetModule<BabyModule>().Data.AdultDate ?? DateTime.Now;
                        TimeSpan t = d.Subtract(DateTime.Now);

                        GenderToolTip.Text = _loca.GetString("tt_context_menu_gender_baby", new[] {
                            "gender", tooltip,
                            "animal_name", animalName,
                            "days", ((int) t.TotalDays).ToString(),
                            "hours", t.Hours.ToString(), "minutes", t.Minutes.ToString(),
                            "seconds", t.Seconds.ToString()
                        });
                    } else {
                        GenderToolTip.Text = tooltip;
                    }
                }
            }
        }

        private void RemoveEntity(GameEntity entity, bool @checked, List<ExecutionBatch> pausedbatches = null) {
            if (entity == null) {
                return;
            }

            bool removePausedBatches = false;

            if (pausedbatches == null) {
                pausedbatches = new List<ExecutionBatch>();
                removePausedBatches = true;
            }

            if (@checked) {
                IEnumerable<EntityRemovalCancelResult> cancelResults = entity.GetModules<ICanCancelEntityRemoval>().Select(
                    each => each.GetCancelResult()).Where(each => !each.CanEntityBeRemoved).ToList();
                IEnumerable<ShowScrollingMessageMessage> cancelScrollingMessages = cancelResults.Select(
                    each => new ShowScrollingMessageMessage(typeof(ContextMenuBase),
                        each.ReasonDisplay, Color.white, entity.Spatial.Cell,
                        new Vector2()));
                foreach (ShowScrollingMessageMessage message in cancelScrollingMessages) {
                    _bus.Publish(message);
                }
                if (cancelResults.Any()) {
                    return;
                }
            }

            EnclosureContainerModule enclosure = entity.GetModule<EnclosureContainerModule>();
            if (enclosure != null) {
                // Loops over a ToArray copy, so changes to ContainedUnits during the recursive
                // removals do not disturb the loop. Contents are removed before their container.
                foreach (GameEntity each in enclosure.ContainedUnits.ToArray()) {
                    RemoveEntity(each, false, pausedbatches);
                }
            }

            // First throws if the entity has no IGameEntityDataProvider.
            IGameEntityDataProvider gameEntityData = entity.GetModules<IGameEntityDataProvider>().First();

            if (gameEntityData.StandardExecutionBatch != null && !pausedbatches.Contains(gameEntityData.StandardExecutionBatch)) {
                gameEntityData.StandardExecutionBatch.Pause();
                pausedbatches.Add(gameEntityData.StandardExecutionBatch);
            }

            gameEntityData.CommitEntityRemoval();
            entity.EntityManager.RemoveEntity(entity);

            if (removePausedBatches) {
                foreach (ExecutionBatch each in pausedbatches) {
                    each.Resume();
                }
            }
        }
    }
}
