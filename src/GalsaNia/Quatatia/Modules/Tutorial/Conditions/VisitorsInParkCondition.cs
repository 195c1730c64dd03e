/*
 * Fulfilled when the visitors_at_once statistic reaches a target that a game constant can set; it
 * reads the statistic on activation and again on every VisitorEnteredMessage.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class VisitorsInParkCondition : TutorialCondition
    {
        private IGameConstants _constants;
        private IStatistics _statistics;

        public VisitorsInParkCondition(int id, IMessageBus bus, IGameConstants constants, IStatistics statistics,
            int target = 1)
            : base(id, bus, target)
        {
            this._constants = constants;
            this._statistics = statistics;
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "amount" && param.HasAttribute("gameConstant"))
            {
                // The cast truncates, so a constant of 12.9 gives a target of 12.
                _target = (int) _constants.GetNumber(param.GetAttribute("gameConstant", string.Empty));
            }
        }

        protected override void Init()
        {
            // Subscribing before the first read matters: if that read already meets the target,
            // fulfilment disposes this token too.
            Subscribed(_bus.Subscribe<VisitorEnteredMessage>(OnVisitorEntered));

            UpdateProgress();
        }

        protected override void Deinit()
        {
        }

        private void OnVisitorEntered(VisitorEnteredMessage msg)
        {
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            // Assigns the absolute count rather than adding, so a falling count lowers Progress
            // without raising OnProgress.
            Progress = (int) _statistics.GetStatValue("visitors_at_once");
        }
    }
}
