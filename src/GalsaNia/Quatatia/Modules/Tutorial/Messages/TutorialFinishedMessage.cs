/*
 * Bus message carrying the ITutorial that finished, alongside the sender passed to MessageBase;
 * Tutorial is fixed at construction.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;


namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialFinishedMessage : MessageBase
    {
        public TutorialFinishedMessage(object sender, ITutorial tutorial)
            : base(sender)
        {
            Tutorial = tutorial;
        }

        public ITutorial Tutorial { get; private set; }
    }
}
