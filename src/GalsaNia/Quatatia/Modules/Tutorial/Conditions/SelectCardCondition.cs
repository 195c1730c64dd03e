/*
 * Card-based condition that feeds the card from each CardSelectedMessage to CheckProgress
 * inherited from CardCondition, with a default target of 1.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class SelectCardCondition : CardCondition
    {
        public SelectCardCondition(int id, IMessageBus bus, int target = 1)
            : base(id, bus, target)
        {
        }

        protected override void Init()
        {
            // Registered through Subscribed so deactivation or fulfilment disposes the
            // subscription.
            Subscribed(_bus.Subscribe<CardSelectedMessage>(OnCardSelected));
        }

        protected override void Deinit()
        {
        }

        private void OnCardSelected(CardSelectedMessage msg)
        {
            CheckProgress(msg.Card);
        }
    }
}
