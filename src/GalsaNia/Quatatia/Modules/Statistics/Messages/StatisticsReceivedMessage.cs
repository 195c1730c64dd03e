namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    using GalsaNia.Core.Messages;

    /// <summary>
    /// Published when the full statistics list has arrived from the server.
    /// </summary>
    public class StatisticsReceivedMessage : MessageBase
    {
        public StatisticsReceivedMessage(object sender) : base(sender)
        {
        }
    }
}
