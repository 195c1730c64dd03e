/*
 * Shows a notification that lists friend suggestions in a swipe list and sets its title.
 * ProcessData creates the swipe-list content provider on its first call and reuses it afterwards.
 * On each call it loads the suggestions, hands the provider back to the list config and jumps to
 * the first page. The provider calls UpdateCardSlot to bind a suggestion to a card and
 * ResetCardSlot to clear one.
 */
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	using Galsania.Quatatia.Modules.Friends.Scripts;
	using Notifications;

	public class FriendSuggestionsNotification : AbstractNotification<FriendSuggestionsNotificationData>
	{
		public UILabel Title;
		public SwipeListConfig SwipeListConfig;
		private SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion> _suggestionContentProvider;

		protected override void ProcessData(FriendSuggestionsNotificationData data)
		{
			if (_suggestionContentProvider == null)
			{
				_suggestionContentProvider = new SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion>(SwipeListConfig)
				{
					UpdateDelegate = UpdateCardSlot,
					ResetDelegate = ResetCardSlot
				};
			}

			_suggestionContentProvider.UpdateData(data.FriendSuggestions);
			SwipeListConfig.UpdateDataProvider(_suggestionContentProvider);
			_suggestionContentProvider.JumpToPage(0);

			Title.text = data.Title;
		}

		private void UpdateCardSlot(FriendSuggestionViewModel vm, VOFriendSuggestion data, int index)
		{
			vm.Vo = data;
		}

		private void ResetCardSlot(FriendSuggestionViewModel vm, int index)
		{
			vm.Vo = null;
		}
	}
}
