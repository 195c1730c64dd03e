/*
 * Lets the player check friends in a scrollable table of rows and passes the checked ones, up to a
 * recipient limit, to FriendMessages. The row limits come from game constants when services
 * register. Each FriendsChangedMessage refills a pool of rows that only grows, and the panel
 * becomes visible once the table has finished repositioning. Every toggle recounts the selection
 * to enforce the limit and update the counter label.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendsMassMail : ViewModelBehavior
	{
		/// <summary>
		/// Game object name of an unused row; MassMailTable sorts rows with this name after the
		/// named ones.
		/// </summary>
		public const string EmptyMassMailViewModelName = "EmptyViewModel";

		public FriendMessages FriendMessages;
		public UILabel SelectionProgress;
		public UITable Friends;
		public GameObject MassMailFriendPrefab;

		private IFriendsManager _manager;
		private int _maxMultiRecipients;
		private int _maxBuddyAmount;

		/// <summary>
		/// Row pool filled in OnFriendsLoaded; rows are never removed, and their order matches the
		/// order friends were assigned.
		/// </summary>
		private List<MassMailFriendViewModel> _viewModels = new List<MassMailFriendViewModel>();

		protected override void registerServices()
		{
			base.registerServices();

			_manager = _serviceLocator.GetService<IFriendsManager>();
			_maxMultiRecipients = (int)_serviceLocator.GetService<IGameConstants>().GetNumber("max_buddy_multi_message_amount");
			_maxBuddyAmount = (int)_serviceLocator.GetService<IGameConstants>().GetNumber("max_friend_amount");
			_manager.RefreshFriends();
		}

		protected override void Init()
		{
			base.Init();
			AddSubscribtionForCleanup(_bus.Subscribe<FriendsChangedMessage>(OnFriendsLoaded));
		}

		private void OnFriendsLoaded(FriendsChangedMessage m)
		{
			if (Friends == null ||
				Friends.gameObject == null ||
				MassMailFriendPrefab == null)
			{
				return;
			}

			// Grows the pool to the maximum friend count. For example, 3 rows and a maximum of 50
			// adds 47 rows, and a later message adds none.
			while(_viewModels.Count < _maxBuddyAmount)
			{
				var viewModel = NGUITools.AddChild(Friends.gameObject, MassMailFriendPrefab).GetComponent<MassMailFriendViewModel>();
				_viewModels.Add(viewModel);
			}

			// Every row is reset to the empty name, no friend and unselected before friends are
			// assigned, so rows left over from a longer list sort last.
			foreach (var vm in _viewModels)
			{
				if (vm != null && vm.gameObject != null)
				{
					vm.gameObject.name = EmptyMassMailViewModelName;
					vm.MassMailFriend = null;
					vm.State.value = false;
				}
			}

			int index = 0;
			// Null or nameless friends are skipped without using a row, so filled rows run from
			// index 0 with no gaps.
			foreach (var friend in m.Friends)
			{
				if (friend != null && friend.Name != null)
				{
					_viewModels[index].gameObject.name = friend.Name;
					_viewModels[index].MassMailFriend = friend;
					index++;
				}
			}
			Friends.repositionNow = true;

			// The table calls SetAlpha once, after it has repositioned.
			GetComponentInChildren<UITable>().onReposition = new UITable.OnReposition(SetAlpha);
			GetComponentInChildren<UITable>().repositionNow = true;

			OnSelectionChanged(null);
		}

		private void SetAlpha()
		{
			// The panel stays transparent from ShowClicked until here; clearing the handler stops
			// later repositions from changing alpha.
			GetComponent<UIPanel>().alpha = 1;
			GetComponentInChildren<UITable>().onReposition = null;
		}

		public void OnConfirmClicked()
		{
			gameObject.SetActive(false);
			var recipients = new List<IFriend>();
			foreach (var friend in _viewModels)
			{
				if (friend.MassMailFriend != null && friend.State.value)	{ recipients.Add(friend.MassMailFriend); }
			}
			// Caps the list at the limit and keeps the earliest rows: with 7 checked and a limit
			// of 5, the first five in row order are sent.
			FriendMessages.SetRecipients(recipients.GetRange(0, recipients.Count > _maxMultiRecipients ? _maxMultiRecipients : recipients.Count));
		}

		[ContextMenu("ShowPopup")]
		public void ShowClicked()
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
				// Hidden until the table repositions and SetAlpha shows it.
				GetComponent<UIPanel>().alpha = 0;
				registerServices();
				Init();
				_manager.RefreshFriends();
			}
			else
			{
				CloseClicked();
			}
		}

		public void CloseClicked()
		{
			GetComponent<UIPanel>().alpha = 0;
			OnSelectionChanged(null);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// With a null sender it only counts and changes nothing. With a sender, a count over the
		/// limit unchecks that sender. For example, with a limit of 5, checking a sixth row gives 6
		/// &gt; 5, so the toggle is undone and the label keeps its last text.
		/// </summary>
		public void OnSelectionChanged(GameObject sender)
		{
			int selecedRecipients = 0;
			foreach (var friend in _viewModels) { if (friend.MassMailFriend != null && friend.State.value) { selecedRecipients++; } }

			if (sender != null)
			{
				if (selecedRecipients > _maxMultiRecipients)
				{
					((MassMailFriendViewModel)sender.GetComponent<Binder>().GetViewModel()).State.value = false;
				}
				else
				{
					SelectionProgress.text = Loca.Get("mass_mail_selection_counter", "count", "" + selecedRecipients, "max", "" + _maxMultiRecipients);
				}
			}
		}
	}
}
