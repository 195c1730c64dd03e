/*
 * Popup that shows an error title and message and closes through a button, and the data object
 * that configures it.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Scripts.Layout;
using System.Collections;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class ErrorNotification : AbstractNotification<ErrorNotificationData>
    {
        public UILabel Title;
        public UILabel Content;
        public LayoutGroup ContentGroup;

        /// <summary>
        /// Stores the data, fills both labels, asks the layout group to reposition when one is
        /// assigned, and takes over the data's close callback.
        /// </summary>
        protected override void ProcessData(ErrorNotificationData data)
        {
            _data = data;
            Title.text = data.Title;
            Content.text = data.Content;
            if (ContentGroup != null)
            {
                // Repositioning is requested so the group lays out again around the new text.
                ContentGroup.repositionNow = true;
            }
            _onClose = data.OnClose;
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Coroutine that waits two seconds of game time and then closes the popup.
        /// </summary>
        private IEnumerator ClosePopup()
        {
            yield return new WaitForSeconds(2f);
			Close();
        }

        /// <summary>
        /// Public entry point for a close button.
        /// </summary>
        public void OnClose()
        {
            Close();
        }
    }

    public class ErrorNotificationData : INotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }

        public PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }

        public NotificationDelegate OnClose { get; set; }

        /// <summary>
        /// Always true, so the error may show even while a window is open.
        /// </summary>
        public bool ShowWhenWindowOpen
        {
            get { return true; }
        }
    }
}
