/*
 * A clickable row for one finished request in DebugPanel.Instance.DoneRequests: Setup stores the
 * id and fills the two labels, and OnClick passes that id back to the panel so it shows that
 * request's details.
 */
#pragma warning disable 109

using System.Diagnostics.CodeAnalysis;

using UnityEngine;

public class DebugPanelEntry : UnityEngine.MonoBehaviour {
		#pragma warning restore 109

		[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
		public UILabel RequestLabel;

		[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
		public UILabel TimeLabel;

		private int id;

		public void OnClick()
		{
			DebugPanel.Instance.SetDetails(id);
		}

		public void Setup(int requestId)
		{
			id = requestId;

			string msgColor;

			// The duration picks the NGUI colour tag: above 1 s is red, above 0.25 s is yellow,
			// anything else is green; e.g. 0.4 s gives yellow text "0.400sec." closed by [-].
			if (DebugPanel.Instance.DoneRequests[requestId].RequestTime > 1.0f)
			{
				msgColor = "[FF0000]" + DebugPanel.Instance.DoneRequests[requestId].RequestTime.ToString("f3") + "sec.[-]";
			}
			else if (DebugPanel.Instance.DoneRequests[requestId].RequestTime > 0.25f)
			{
				msgColor = "[FFFF00]" + DebugPanel.Instance.DoneRequests[requestId].RequestTime.ToString("f3") + "sec.[-]";
			}
			else
			{
				msgColor = "[00FF00]" + DebugPanel.Instance.DoneRequests[requestId].RequestTime.ToString("f3") + "sec.[-]";
			}

			TimeLabel.text = msgColor;
			RequestLabel.text = DebugPanel.Instance.DoneRequests[requestId].Id + ": " + DebugPanel.Instance.DoneRequests[requestId].Request;
		}
}
