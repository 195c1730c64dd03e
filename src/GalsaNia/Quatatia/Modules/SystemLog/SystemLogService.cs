/*
 * Client for the getSystemNotifications call of the "user" remote service. GetSystemNotifications
 * prepares a message with count, offset and filter and queues it. The typed response arrives
 * through the call's OnComplete event, where LogManager listens.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.SystemLog.DataTransfer;
using GalsaNia.Quatatia.WebServices;
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public class SystemLogService : BaseService
    {
        public UpJsonCall<GetSystemNotificationsResponse> getSystemNotifications;

        public SystemLogService(IRemoteServices remoting)
            : base(remoting, "user")
        {
            this.getSystemNotifications = new UpJsonCall<GetSystemNotificationsResponse>(this, "getSystemNotifications");
        }
        public void GetSystemNotifications(int count, int offset, string[] filter)
        {
            var msg = this.RemoteServices.CreateMessage();
            // The filter goes in as System.Array and may be null, as LogManager sends it.
            this.getSystemNotifications.PrepareMessage(msg, count, offset, (System.Array)filter);
            this.RemoteServices.QueueMessage(this.getSystemNotifications, msg);
        }
    }
}
