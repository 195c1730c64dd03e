/*
 * Task action that publishes a stored Navigate message on the bus each time Do runs, reusing that
 * one message object.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
    public class NavigateTaskAction : ITaskAction
    {
        IMessageBus _bus;
        Navigate _message;

        public NavigateTaskAction(Navigate message, IMessageBus bus)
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
