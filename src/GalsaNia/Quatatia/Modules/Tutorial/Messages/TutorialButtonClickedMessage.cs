/*
 * Bus message that TutorialButton publishes, naming itself as both sender and Button, which
 * TutorialButtonClickedCondition compares by id and sub id.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;


namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialButtonClickedMessage : MessageBase
    {
        public TutorialButtonClickedMessage(object sender, TutorialButton button) : base(sender)
        {
            Button = button;
        }

        public TutorialButton Button { get; private set; }
    }
}
