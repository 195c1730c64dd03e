/*
 * Keeps the latest page of system notifications fetched from SystemLogService.
 * RetrieveNotifications only starts a request. When it completes, the handler attached in
 * InitializeSelf stores Total and the entries, then publishes SystemNotificationsReceivedMessage
 * so views can call GetEntries. Until a reply arrives GetEntries returns null, and each reply
 * replaces the previous page.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.SystemLog.Messages;
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public class LogManager : InitializableService, ILogManager
    {
        public int TotalMessages { get; set; }
        public override InitPriority Priority
        {
            get
            {
                return InitPriority.Highest;
            }
        }

        public LogManager(SystemLogService service, ISettingsManager settings, IMessageBus bus)
            : base(bus)
        {
            this._service = service;
        }

        protected override void InitializeSelf()
        {
            this._service.getSystemNotifications.OnComplete += this.getSystemNotifications_OnComplete;
        }
        protected override void DeInitializeSelf()
        {
            this._service.getSystemNotifications.OnComplete -= this.getSystemNotifications_OnComplete;
        }

        private System.Collections.Generic.List<ILogEntry> _notifications;
        private SystemLogService _service;
          
        public void RetrieveNotifications(int count, int offset)
        { 
            // No filter is sent.
            this._service.GetSystemNotifications(count, offset, null);
        }
        public IEnumerable<ILogEntry> GetEntries(int rowCount, int offset)
        { 
            return _notifications;
        }

        private void getSystemNotifications_OnComplete(DataTransfer.GetSystemNotificationsResponse response)
        { 
            TotalMessages = response.Total;
            // The entries are copied into a new ILogEntry list before the message goes out, so
            // subscribers calling GetEntries see this reply.
            _notifications = response.Data.Cast<ILogEntry>().ToList(); 
            _bus.Publish(new SystemNotificationsReceivedMessage(this));
        }
    }
}
