/*
 * Pages through the user's ignore list. Refresh and the pager buttons request a page from
 * IgnoreManager by size and offset, and OnGetIgnoresResult fills a pool of row view models, stores
 * the returned offset and total, and sets the pager buttons and label. Blocking or unblocking goes
 * through a confirmation popup whose OK button calls IgnoreUser or RemoveIgnore with the name or
 * id kept in _tmpUserName or _tmpUserId. Their result handlers reload the current page on success
 * or show a general error. The manager events are attached in Init and detached in DeInit.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Ignore;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendIgnoreListView : ViewModelBehavior
	{
		/// <summary>
		/// This holds the current page. Offset and total are taken from the response, not from what
		/// was requested.
		/// </summary>
		private VOFriend[] _ignoreList;
		private int _ignoreListTotal;
		private int _ignoreListOffset;
		private List<IgnoredUserViewModel> _viewModels = new List<IgnoredUserViewModel>();

		private IgnoreManager _ignoreManager;

		public UITable IgnoredUsersTable;
		public UILabel PagerLabel;
		public UIButton PrevPageBtn;
		public UIButton NextPageBtn;
		public int EntriesPerPage;
		public GameObject IgnoredUserPrefab;
		public UIInput BlockInput;
		private string _tmpUserName;
		private int _tmpUserId;

		protected override void registerServices()
		{
			base.registerServices();
			_ignoreManager = _serviceLocator.GetService<IgnoreManager>();
		}

		public override void OnAwake()
		{
			// Pressing return submits the input.
			BlockInput.onReturnKey = UIInput.OnReturnKey.Submit;
		}

		protected override void Init()
		{
			base.Init();
			_ignoreManager.OnGetIgnoresComplete += OnGetIgnoresResult;
			_ignoreManager.OnIgnoreUserComplete += OnIgnoreUserResult;
			_ignoreManager.OnRemoveIgnoredUserComplete += OnRemoveIgnoreResult;
			// The localized prompt is written into the input's value, not into its placeholder.
			BlockInput.value = Services.Loca.Get("ignore_list_add_input");
		}

		protected override void DeInit()
		{
			base.DeInit();
			_ignoreManager.OnGetIgnoresComplete -= OnGetIgnoresResult;
			_ignoreManager.OnIgnoreUserComplete -= OnIgnoreUserResult;
			_ignoreManager.OnRemoveIgnoredUserComplete -= OnRemoveIgnoreResult;
		}

		public void Refresh()
		{
			// Refresh always restarts at the first page.
			_ignoreListOffset = 0;
			_ignoreManager.getIgnores(EntriesPerPage, _ignoreListOffset);
		}

		public void OnRemoveClicked(GameObject go)
		{
			var vm = go.GetComponent<Binder>().GetViewModel();
			var ignoredUserViewModel = vm as IgnoredUserViewModel;
			ShowRemoveIgnorePopup(ignoredUserViewModel.IgnoredUser.Id, ignoredUserViewModel.IgnoredUser.Name);
		}

		public void OnBlockUser()
		{
			ShowIgnoreUserPopup(BlockInput.value);
		}

		public void OnNextPage()
		{
			// This only requests the page. _ignoreListOffset changes when OnGetIgnoresResult
			// handles the response.
			_ignoreManager.getIgnores(EntriesPerPage, _ignoreListOffset + EntriesPerPage);
		}

		public void OnPrevPage()
		{
			_ignoreManager.getIgnores(EntriesPerPage, _ignoreListOffset - EntriesPerPage);
		}

		private void OnGetIgnoresResult(object sender, IgnoreEventArgs response)
		{
			// A null response or missing data leaves the rows and the pager unchanged.
			if (response == null || response.data == null)
			{
				return;
			}

			_ignoreListOffset = response.offset;
			_ignoreListTotal = response.total;
			_ignoreList = response.data.ToArray();

			// The row pool grows to EntriesPerPage and is reused after that; it never shrinks.
			while (_viewModels.Count < EntriesPerPage)
			{
				GameObject child = NGUITools.AddChild(IgnoredUsersTable.gameObject, IgnoredUserPrefab);
				_viewModels.Add(child.GetComponent<IgnoredUserViewModel>());
			}

			// All rows are hidden first, then only as many as the page holds are filled and shown.
			foreach (var ignoredUserVM in _viewModels)
			{
				ignoredUserVM.gameObject.SetActive(false);
			}
			for (int i = 0; i < EntriesPerPage && i < _ignoreList.Length; i++)
			{
				_viewModels[i].IgnoredUser = _ignoreList[i];
				_viewModels[i].gameObject.SetActive(true);
			}

			IgnoredUsersTable.repositionNow = true;

			// With EntriesPerPage 10 and a total of 25, offsets 0 and 10 enable Next. At offset
			// 20, 20+10 >= 25, so Next is disabled.
			if (_ignoreListOffset + EntriesPerPage >= _ignoreListTotal)
			{
				NextPageBtn.isEnabled = false;
			}
			else
			{
				NextPageBtn.isEnabled = true;
			}

			if (_ignoreListOffset <= 0)
			{
				PrevPageBtn.isEnabled = false;
			}
			else
			{
				PrevPageBtn.isEnabled = true;
			}

			// The pager's parent is hidden when there is only one page.
			PrevPageBtn.transform.parent.gameObject.SetActive(PrevPageBtn.isEnabled || NextPageBtn.isEnabled);

			// With offset 20, 10 per page and a total of 25, the label reads "3 / 3". With a total
			// of 0, (0-1)/10 truncates to 0 in C#, so it reads "1 / 1".
			PagerLabel.text = _ignoreListOffset / EntriesPerPage + 1 + " / " + ((_ignoreListTotal - 1) / EntriesPerPage + 1);
		}

		public void ShowIgnoreUserPopup(string userName)
		{
			// Only one pending name is kept; opening another popup overwrites it before OK is
			// pressed.
			_tmpUserName = userName;

			var nc = new NotificationConfig(typeof(StandardNotification),
				new[] {new NotificationButton(Services.Loca.Get("alert_button_ok"), IgnoreUser),
					new NotificationButton(Services.Loca.Get("alert_button_cancel"))},
				new StandardNotificationData
				{
					Title = Services.Loca.Get("confirmation_ignore_sender_title"),
					Content = Services.Loca.Get("confirmation_ignore_sender", "name", _tmpUserName),
					Icon = "freundschaftkündigen"
				});

			_bus.Publish(new ShowPopupMessage(this, nc));
		}

		public void IgnoreUser(INotification n)
		{
			// The input is cleared before the ignore request is sent.
			BlockInput.value = string.Empty;
			_ignoreManager.createIgnoreByUsername(_tmpUserName);
		}

		private void OnIgnoreUserResult(object sender, IgnoreEventArgs response)
		{
			// On success the page at the stored offset is requested again, so the new entry
			// appears if it falls on that page.
			if (response.success)
			{
				_ignoreManager.getIgnores(EntriesPerPage, _ignoreListOffset);
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, Services.Loca.Get("general_error")));
			}
		}

		public void ShowRemoveIgnorePopup(int userId, string userName)
		{
			// The id is stored so that RemoveIgnore, called later from the popup's OK button,
			// knows whom to unblock.
			_tmpUserId = userId;
			var nc = new NotificationConfig(typeof (StandardNotification),
				new[]
				{
					new NotificationButton(Services.Loca.Get("alert_button_ok"), RemoveIgnore),
					new NotificationButton(Services.Loca.Get("alert_button_cancel"))
				},
				new StandardNotificationData
				{
					Title = Services.Loca.Get("confirmation_unignore_sender_title"),
					Content = Services.Loca.Get("confirmation_unignore_sender", "name", userName),
					Icon = "icon_hands"
				});

			_bus.Publish(new ShowPopupMessage(this, nc));
		}

		public void RemoveIgnore(INotification n)
		{
			_ignoreManager.removeIgnore(_tmpUserId);
		}

		private void OnRemoveIgnoreResult(object sender, IgnoreEventArgs response)
		{
			// On success the current page is reloaded the same way as after adding an ignore.
			if (response.success)
			{
				_ignoreManager.getIgnores(EntriesPerPage, _ignoreListOffset);
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, Services.Loca.Get("general_error")));
			}
		}
	}
}
