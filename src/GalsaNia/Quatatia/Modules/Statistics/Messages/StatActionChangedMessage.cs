namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    using GalsaNia.Core.Messages;

    /// <summary>
    /// Published after the stat action providers were progressed for an action.
    /// </summary>
    public class StatActionChangedMessage : MessageBase
    {
        public StatActionChangedMessage(object sender, string action) : base(sender)
        {
            this.Action = action;
        }

        public string Action { get; private set; }
    }
}
