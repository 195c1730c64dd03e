namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    using GalsaNia.Core.Messages;

    /// <summary>
    /// Published after one statistic got a new value.
    /// </summary>
    public class StatisticChangedMessage : MessageBase
    {
        public StatisticChangedMessage(object sender, string stat, float newValue) : base(sender)
        {
            this.Stat = stat;
            this.NewValue = newValue;
        }

        public string Stat { get; private set; }

        public float NewValue { get; private set; }
    }
}
