/*
 * Counts openings of one window type named in the graph parameters; each WindowOpenedMessage with
 * a matching WindowType adds one to Progress, so the fixed target of 1 fulfils on the first.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Navigator.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class WindowOpenedCondition : TutorialCondition
    {
        private Type _windowType;

        public WindowOpenedCondition(int id, IMessageBus bus)
            : base(id, bus)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "window")
            {
                _windowType = Type.GetType(param.GetAttribute("value", string.Empty));
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<WindowOpenedMessage>(OnWindowOpened));
        }


        protected override void Deinit()
        {
        }

        private void OnWindowOpened(WindowOpenedMessage msg)
        {
            // Compares Type objects directly, so the message type must be exactly the configured
            // type, not a subclass of it.
            if (msg.WindowType == _windowType)
            {
                Progress++;
            }
        }
    }
}
