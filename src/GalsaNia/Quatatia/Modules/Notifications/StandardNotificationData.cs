/*
 * Carries what StandardNotification reads to fill one popup: texts, an icon or card, prices,
 * optional fixed image sizing, extra rows and a close callback.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class StandardNotificationData : INotificationData
    {
        public const string ICON_ERROR = "b_animals_n";

        public string Title { get; set; }

        public string Content { get; set; }

        public string SubTitle { get; set; }

        public string Icon { get; set; }

        public PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }

        public ICard Card { get; set; }

        public IPrice Price { get; set; }

        /// <summary>
        /// Used only together with Price; then the exchange price container shows both.
        /// </summary>
        public IPrice ExchangePrice { get; set; }

        public string IconOverlay { get; set; }

        /// <summary>
        /// 0 leaves the icon freely sized. Any other value fixes the icon height, with
        /// FixedImageAspect as the width-to-height ratio.
        /// </summary>
        public int FixedImageHeight { get; set; }

        public float FixedImageAspect { get; set; }

        /// <summary>
        /// May be null; StandardNotification replaces null with an empty list.
        /// </summary>
        public List<PopupDisplayData> AdditionalData { get; set; }


        public NotificationDelegate OnClose { get; set; }

        /// <summary>
        /// Always true here; subclasses may override it.
        /// </summary>
        public virtual bool ShowWhenWindowOpen
        {
            get { return true; }
        }
    }
}
