/*
 * Fulfilled by closing popups: every PopupClosedMessage, whatever popup it names, adds one to
 * Progress; the constructor passes no target, so it stays 1 and the first close fulfils it.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PopupClosedCondition : TutorialCondition
    {
        public PopupClosedCondition(int id, IMessageBus bus)
            : base(id, bus)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PopupClosedMessage>(OnPopupClosed));
        }

        protected override void Deinit()
        {
        }

        private void OnPopupClosed(PopupClosedMessage msg)
        {
            Progress++;
        }
    }
}
