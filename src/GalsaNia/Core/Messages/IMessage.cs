/*
 * Lets every bus message report the object that sent it.
 */
namespace GalsaNia.Core.Messages
{
    public interface IMessage
    {
        object Sender { get; }
    }
}
