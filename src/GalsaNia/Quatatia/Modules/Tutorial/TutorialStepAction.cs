/*
 * Runs one tutorial step, chosen by Name with Value as its argument, by publishing a message on
 * the bus passed to the constructor. A focus action sends a FocusMessage for the cell of each
 * owned entity whose sprite name equals Value. An open-window action sends a Navigate request for
 * the shop window, and an open-task action forwards Value in a MiniTaskTutorialMessage. Names
 * other than the three constants do nothing.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tutorial {
    public class TutorialStepAction {

        public const string ACTION_TYPE_FOCUS_GAME_ENTITY = "focusGameEntity";
        public const string ACTION_TYPE_OPEN_WINDOW = "openWindow";
        public const string ACTION_TYPE_OPEN_MINITASK = "openTask";

        public TutorialStepAction(GalsaNia.Core.Messages.IMessageBus bus) {
            _bus = bus;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public void execute() {
            switch (Name) {
                case ACTION_TYPE_FOCUS_GAME_ENTITY:
                    IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
                    var entities = instanceManager.Own.EntityManager.GetEntities();
                    // Each match publishes its own message, so several entities with that sprite
                    // are focused in turn, and no match publishes nothing.
                    foreach (var entity in entities) {
                        if (entity.Renderer.SpriteName == Value) {
                            Core.Game.Entities.GameEntity focusEntity = entity;
                            _bus.Publish(new FocusMessage(focusEntity.Spatial.Cell, this));
                        }
                    }
                    break;
                case ACTION_TYPE_OPEN_WINDOW:
                    // For "ShopWindow/3/2" the parts are "ShopWindow", "3" and "2", and the last
                    // two are parsed as the card type and the second filter argument; a ShopWindow
                    // value with fewer than three parts or non-numeric parts throws.
                    var valueObj = Value.Split('/');
                    var windowName = valueObj[0];
                    // Any window name other than ShopWindow keeps this unfiltered action, and the
                    // Navigate target is ShopWindow in every case.
                    BaseWindowAction action = new ShopWindowAction();
                    switch (windowName) {
                        case "ShopWindow":
                            var cardType = (CardType)(int.Parse(valueObj[1]));
                            action = new ShopWindowAction() { Filter = new CardFilter(cardType, int.Parse(valueObj[2])) };
                            break;
                    }
                    _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action));
                    break;
                case ACTION_TYPE_OPEN_MINITASK:
                    _bus.Publish(new MiniTaskTutorialMessage(this, Value));
                    break;
            }
        }

        GalsaNia.Core.Messages.IMessageBus _bus;
    }
}
