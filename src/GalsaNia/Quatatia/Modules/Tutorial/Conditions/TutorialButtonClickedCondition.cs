/*
 * Tracks clicks on one TutorialButton chosen by id and optional sub id from graph parameters; each
 * TutorialButtonClickedMessage whose button Matches adds one to Progress, and the fixed target of
 * 1 makes the first match fulfil the condition.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class TutorialButtonClickedCondition : TutorialCondition
    {
        private string _id;
        private string _subId;

        public TutorialButtonClickedCondition(int id, IMessageBus bus)
            : base(id, bus)
        {
        }

        /// <summary>
        /// Called per parameter; only the names "id" and "subId" are kept, so setting both takes
        /// two calls.
        /// </summary>
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "id")
            {
                _id = param.GetAttribute("value", string.Empty);
            }

            if (param.GetAttribute("name", string.Empty) == "subId")
            {
                _subId = param.GetAttribute("value", string.Empty);
            }
        }

        protected virtual bool Matches(TutorialButton button)
        {
            if (_id == button.Id)
            {
                // An unset sub id matches any sub id: with _id "shop" and no subId, buttons
                // "shop":"a" and "shop":"b" both match.
                if (string.IsNullOrEmpty(_subId) || _subId == (string) button.SubId.Get())
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<TutorialButtonClickedMessage>(OnTutButtonClicked));
        }

        protected override void Deinit()
        {
        }

        private void OnTutButtonClicked(TutorialButtonClickedMessage msg)
        {
            if (Matches(msg.Button))
            {
                Progress++;
            }
        }
    }
}
