/*
 * Task action that publishes a prepared FocusMessage on the bus whenever Do runs; the same message
 * object is sent on every call.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
    public class FocusGameObjectAction : ITaskAction
    {
        IMessageBus _bus;
        FocusMessage _message;

        public FocusGameObjectAction(FocusMessage message, IMessageBus bus)
        {
            this._message = message;
            this._bus = bus;
        }

        public void Do()
        {
            this._bus.Publish(this._message);
        } 
    }
}
