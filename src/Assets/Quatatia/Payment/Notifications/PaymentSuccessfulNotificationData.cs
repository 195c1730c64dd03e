/*
 * Backend notification data extended with a card list and its heading, both shown by
 * PaymentSuccessfulNotification.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace Assets.Quatatia.Payment.Notifications
{
    public class PaymentSuccessfulNotificationData : BackendNotificationData
    {
        public List<ICard> Cards { get; set; }
        public string CardsTitle { get; set; }
    }
}
