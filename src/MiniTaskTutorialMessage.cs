/*
 * Bus message carrying a task string, given as the constructor's cat argument.
 */
using GalsaNia.Core.Messages;

class MiniTaskTutorialMessage : MessageBase
{
    public MiniTaskTutorialMessage(object sender, string cat)
        : base(sender)
    {
        taskString = cat;
    }

    public string taskString { get; private set; }
}
