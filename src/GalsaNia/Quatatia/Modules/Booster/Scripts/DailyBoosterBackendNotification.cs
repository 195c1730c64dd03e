/*
 * Shows a backend notification's title and content, then has its layout containers reposition over
 * the following frames.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Core.UI;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using System.Collections;

namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
    class DailyBoosterBackendNotification : BackendNotification<BackendNotificationData>
    {
        public LayoutGroup RightContent;
        public LayoutGroup Content;
        public UILabel TextLabel;
        public UILabel TitleLabel;

        protected BackendNotificationData _data;

        protected override void ProcessData(BackendNotificationData data)
        {
            base.ProcessData(data);
            _data = data;
            TitleLabel.text = _data.Title;
            TextLabel.text = _data.Content;

            // Layout starts only after the labels are set, so the containers measure the new text.
            StartCoroutine(DelayedLayout());
        }

        /// <summary>
        /// Repositions ButtonContainer, RightContent and Content in that order, each at the end of
        /// its own frame, so each step sees the sizes the previous one applied.
        /// </summary>
        private IEnumerator DelayedLayout()
        {
            yield return new WaitForEndOfFrame();
            ButtonContainer.repositionNow = true;

            yield return new WaitForEndOfFrame();
            RightContent.repositionNow = true;

            yield return new WaitForEndOfFrame();
            Content.repositionNow = true;
        }
    }
}
