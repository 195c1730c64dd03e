namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Base of the bus messages; remembers who sent it.
    /// </summary>
    public class MessageBase : IMessage
    {
        public MessageBase(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }
}
