/*
 * Data holders for trade notifications, one built on backend notification data and one used as
 * popup data. Each carries the offered and requested tradables and a subtitle for each side.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Trade
{
    public class TradeBackendNotificationData<TTradable> : BackendNotificationData where TTradable : ITradable
    {
        public TTradable Offer { get; set; }
        public TTradable Request { get; set; }
        public string LeftSubTitle { get; set; }
        public string RightSubTitle { get; set; }
    }

    public class TradeNotificationData<TTradable> : INotificationData where TTradable : ITradable
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public TTradable Offer { get; set; }
        public TTradable Request { get; set; }
        public string LeftSubTitle { get; set; }
        public string RightSubTitle { get; set; }
        /// <summary>
        /// Constant true; it cannot be set per notification.
        /// </summary>
        public bool ShowWhenWindowOpen { get { return true; } }
    }
}
