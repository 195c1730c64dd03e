/*
 * Counts clicks on pins of one configured type; each matching PinClickedMessage adds one to
 * Progress, so with the default target of 1 the first match fulfils the condition.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Rewards.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PinClickedCondition : TutorialCondition
    {
        private string _pinType;

        public PinClickedCondition(int id, IMessageBus bus)
            : base(id, bus)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            // Only a parameter named "type" sets the pin type; if none is given, _pinType stays
            // null.
            if (param.GetAttribute("name", string.Empty) == "type")
            {
                _pinType = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PinClickedMessage>(OnPinClicked));
        }

        protected override void Deinit()
        {
        }

        private void OnPinClicked(PinClickedMessage msg)
        {
            if (msg.PinType == _pinType)
            {
                Progress++;
            }
        }
    }
}
