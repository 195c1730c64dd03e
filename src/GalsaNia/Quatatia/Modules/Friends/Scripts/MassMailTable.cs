using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	/// <summary>
	/// Table whose rows are sorted by object name, with rows named as empty always placed after
	/// named ones.
	/// </summary>
	public class MassMailTable : UITable
	{
		[ContextMenu("Execute")]
		public override void Reposition()
		{
			// While playing, a reposition before initialisation on an active table is deferred by
			// setting the flag instead of laying out now.
			if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
			{
				mReposition = true;
				return;
			}

			if (!mInitDone) Init();
			mReposition = false;
			var myTrans = transform;

			// Clear previously active children
			mChildren.Clear();

			var ct = SortChildren(children);

			// Can use the default positioning logic
			if (ct.Count > 0) RepositionVariableSize(ct);

			// If this widget needs to be kept within the panel, we should probably do something about that
			if (keepWithinPanel && mPanel != null)
			{
				mPanel.ConstrainTargetToBounds(myTrans, true);
				UIScrollView drag = mPanel.GetComponent<UIScrollView>();
				if (drag != null) drag.UpdateScrollbars(true);
			}

			// Notify the listener
			if (onReposition != null) onReposition();
		}

		/// <summary>
		/// The shared child list is sorted in place and the list passed in is returned.
		/// </summary>
		private List<Transform> SortChildren(List<Transform> list)
		{
			children.Sort((Transform a, Transform b) => {
				return CompareViewModels(a, b);
			});
			return list;
		}

		private int CompareViewModels(Transform t1, Transform t2)
		{
			// Empty rows compare as greater, so they sort to the end; named rows sort by
			// ordinal-like string comparison of their names.
			if (t1.name == FriendsMassMail.EmptyMassMailViewModelName) return 1;
			if (t2.name == FriendsMassMail.EmptyMassMailViewModelName) return -1;
			return t1.name.CompareTo(t2.name);
		}
	}
}
