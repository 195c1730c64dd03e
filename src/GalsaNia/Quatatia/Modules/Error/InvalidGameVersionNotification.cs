/*
 * Fills a notification's title and content from ErrorNotificationData. Closing it does not call
 * the base Close; it hands a fixed market URI to Unity's Application.OpenURL instead.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Scripts.Layout;
using UnityEngine;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Modules.Error
{
	public class InvalidGameVersionNotification:AbstractNotification<ErrorNotificationData>
	{
		public UILabel Title;
		public UILabel Content;
		public LayoutGroup ContentGroup;

		public InvalidGameVersionNotification ()
		{
		}

		protected override void ProcessData (ErrorNotificationData data)
		{
			Title.text = data.Title;
			Content.text = data.Content;
			// ContentGroup may be left unassigned, in which case no reposition is flagged.
			if (ContentGroup != null)
			{
				ContentGroup.repositionNow = true;
			}
		}

		public override void Close ()
		{
			OpenStore();
		}

		private void OpenStore()
		{
			UnityEngine.Application.OpenURL ("market://details?id=com.example.parkmobile");
		}

	}

}
