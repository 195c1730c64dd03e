namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    using GalsaNia.Core.Messages;

    /// <summary>
    /// Asks the statistics to progress every provider of the action by progress, with data (for
    /// example the card concerned).
    /// </summary>
    public class UpdateStatActionMessage : MessageBase
    {
        public UpdateStatActionMessage(object sender, string action, object data, int progress) : base(sender)
        {
            this.Action = action;
            this.Data = data;
            this.Progress = progress;
        }

        public string Action { get; private set; }

        public object Data { get; private set; }

        public int Progress { get; private set; }
    }
}
