/*
 * Drives the friends screen's message box, a friend's star log, a row of friendship stars and a
 * friend-suggestion card. FriendMessages calls the friends manager by reflection and discards the
 * return values; results come back as bus messages that page the inbox or outbox, open a message
 * for reading or report a send result. One private State value picks which of the overview, write
 * and read panels is visible, and every switch clears the write inputs. FriendStarLog pads the
 * star-log entries the bus delivers with empty days up to a fixed count. FriendStars fills its
 * child star views from a single float, and each star picks its sprite and may trigger an effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Visit;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.User;
namespace GalsaNia.Quatatia.Modules.Friends.Scripts {
  public class FriendMessages : ViewModelBehavior {
    /// <summary>
    /// Page size. It is used both for the request sizes and to turn offsets into page numbers in
    /// RefreshMessages.
    /// </summary>
    private const int MESSAGES_PER_PAGE = 4;

    private MessageBoxType _currentBox;

    /// <summary>
    /// Holds 0 after Init. RefreshMessages then sets it to the 1-based page just received, which
    /// the pager handlers use to work out the offsets of neighbouring pages.
    /// </summary>
    private int _currentMessagesPage;

    private ILocalization _loca;

    private IFriendsManager _manager;

    /// <summary>
    /// Friend ids set by SetRecipients. Only the multi-recipient branch of OnSendMessageClicked
    /// sends them.
    /// </summary>
    private int[] _recipients;

    private IFriendMessage _selectedMessage;

    public UIWidget Overview;

    public UIWidget ReadMessage;

    public UILabel Title;

    public UIWidget WriteMessage;

    public UIToggle InboxTab;

    public UIToggle OutboxTab;

    public UILabel PagerLabel;

    public UIButton PagerPrevious;

    public UIButton PagerNext;

    public FriendsMassMail MassMailSelection;

    public UIButton DeleteMessagesButton;

    public SwipeListConfig SwipeListConfig;

    private SwipeListContentProvider<FriendMessageViewModel, IFriendMessage> _pageContentProvider;
    /// <summary>
    /// True only between SetRecipients and the next SetState. It selects the id-array send path and
    /// locks the recipient input.
    /// </summary>
    private bool _isMultiMessage;

    public UIInput WriteRecipient;

    public UIInput WriteSubject;

    public UIInput WriteContent;

    public UIButton SendMessageButton;

    public UILabel ReadCorrespondent;

    public UILabel ReadSubject;

    public UILabel ReadContent;

    public UILabel ReadDate;

    public UIButton ReadDeleteButton;

    public UIButton ReadAnswerButton;

    /// <summary>
    /// Last box loaded by ShowBox. A repeated request for the same box is skipped unless this is
    /// reset to None, as OnDisable and OnMessageDeleted do.
    /// </summary>
    private MessageBoxType lastType;

    /// <summary>
    /// Starts at None so that the first SetState always runs its panel switch. OnDisable puts it
    /// back to None so the next open rebuilds the panels.
    /// </summary>
    private State lastState = State.None;
    private GalsaNia.Quatatia.User.IUserManager _userManager;

    public override void OnAwake() {
      base.OnAwake();
      // The placeholder texts are set before SaveValue. OnSendMessageClicked treats an input whose
      // value still equals its defaultText as empty.
      WriteContent.defaultText = _loca.GetString("friends_message_write_text");
      WriteRecipient.defaultText = _loca.GetString("friends_message_write_recipient");
      WriteSubject.defaultText = _loca.GetString("friends_message_write_subject");
      WriteContent.SaveValue();
      WriteRecipient.SaveValue();
      WriteSubject.SaveValue();
      // The provider is created only once. Its delegates bind each list row to a message and clear
      // the row when it is recycled.
      if (_pageContentProvider == null) {
        _pageContentProvider = new SwipeListContentProvider<FriendMessageViewModel, IFriendMessage>(SwipeListConfig) {
         UpdateDelegate = UpdateFriendMessage,
         ResetDelegate = ResetFriendMessage
        };
      }

      StartCoroutine(DelayedSetLabelText());
    }

    /// <summary>
    /// Waits until the end of the frame before writing the delete-button label with a count of 0.
    /// It only touches the label if the button has a UILabel child.
    /// </summary>
    private IEnumerator DelayedSetLabelText() {
      yield return new WaitForEndOfFrame();
      var l = DeleteMessagesButton.GetComponentInChildren<UILabel>();
      if (l != null) {
        l.text = Loca.Get("friends_messages_list_button_delete_selected", new [] {"count", "0"});
      }
    }

    protected override void Init() {
      base.Init();
      AddSubscribtionForCleanup(_bus.Subscribe<FriendMessageReceivedMessage>(OnMessageReceived));
      DeleteMessagesButton.isEnabled = false;
      AddSubscribtionForCleanup(_bus.Subscribe<FriendMessagesChangedMessage>(OnMessagesChanged));
      AddSubscribtionForCleanup(_bus.Subscribe<FriendMessageCreatedMessage>(OnMessageCreated));
      AddSubscribtionForCleanup(_bus.Subscribe<FriendMessageDeletedMessage>(OnMessageDeleted));
      AddSubscribtionForCleanup(_bus.Subscribe<FriendMessageReceivedMessage>(OnMessageReceived));
      _currentMessagesPage = 0;
      // Calls SetState while lastState is still None, so the overview panel is always shown here
      // and a message load is requested.
      SetState(State.Overview);
    }

    protected override void registerServices() {
      base.registerServices();
      _manager = _serviceLocator.GetService<IFriendsManager>();
      _userManager = _serviceLocator.GetService<GalsaNia.Quatatia.User.IUserManager>();
      _loca = _serviceLocator.GetService<ILocalization>();
    }

    /// <summary>
    /// The page data is dropped unless the inbox tab is active, so a late reply for the other box
    /// cannot overwrite the list.
    /// </summary>
    private void UpdateInboxMessages(IEnumerable<IFriendMessage> messages, int offset, int total) {
      if (InboxTab.value) {
        RefreshMessages(messages, offset, total);
      }
    }

    private void UpdateOutboxMessages(IEnumerable<IFriendMessage> messages, int offset, int total) {
      if (OutboxTab.value) {
        RefreshMessages(messages, offset, total);
      }
    }

    public void TabClicked() {
      if (InboxTab.value) {
        ShowBox(MessageBoxType.Inbox);
      } else if (OutboxTab.value) {
        ShowBox(MessageBoxType.Outbox);
      }
    }

    private void OnDisable() {
      lastType = MessageBoxType.None;
      lastState = State.None;
    }

    /// <summary>
    /// Reloads only when the box differs from lastType. It asks for the first page (offset 0) and
    /// sets the matching tab toggle.
    /// </summary>
    private void ShowBox(MessageBoxType type) {
      _currentBox = type;
      if (_currentBox != lastType) {
        lastType = _currentBox;
        SetState(State.Overview);
        if (type == MessageBoxType.Inbox) {
          // The method is looked up by name and parameter types on the manager's runtime type. The
          // returned value is ignored, and the list is filled later by OnMessagesChanged.
          _manager.GetType().GetMethod("GetOffsettedInboxMessages", new [] {typeof(int), typeof(int)}).Invoke(_manager, new object[] {
            MESSAGES_PER_PAGE,
            0
          });
          InboxTab.value = true;
        } else {
          // This lookup is by name only. Its two arguments are a page size and an offset, in the
          // same order as the inbox call.
          _manager.GetType().GetMethod("GetOutboxMessages").Invoke(_manager, new object[] {
            MESSAGES_PER_PAGE,
            0
          });
          OutboxTab.value = true;
        }
      }
    }

    public void OnNextPage() {
      if (InboxTab.value) {
        // _currentMessagesPage is the 1-based page now shown, so MESSAGES_PER_PAGE * page is the
        // offset of the following page. On page 2 (offset 4) this requests offset 8.
        _manager.GetType().GetMethod("GetOffsettedInboxMessages", new [] {typeof(int), typeof(int)}).Invoke(_manager, new object[] {
          MESSAGES_PER_PAGE,
          MESSAGES_PER_PAGE * _currentMessagesPage
        });
      } else if (OutboxTab.value) {
        _manager.GetType().GetMethod("GetOutboxMessages").Invoke(_manager, new object[] {
          MESSAGES_PER_PAGE,
          MESSAGES_PER_PAGE * _currentMessagesPage
        });
      }
    }

    public void OnPreviousPage() {
      if (InboxTab.value) {
        // Subtracts 2 because _currentMessagesPage is 1-based and names the page now shown. On
        // page 3 this requests offset 4 * 1 = 4, which RefreshMessages reports back as page 2.
        // PagerPrevious is disabled on page 1.
        _manager.GetType().GetMethod("GetOffsettedInboxMessages", new [] {typeof(int), typeof(int)}).Invoke(_manager, new object[] {
          MESSAGES_PER_PAGE,
          MESSAGES_PER_PAGE * (_currentMessagesPage - 2)
        });
      } else if (OutboxTab.value) {
        _manager.GetType().GetMethod("GetOutboxMessages").Invoke(_manager, new object[] {
          MESSAGES_PER_PAGE,
          MESSAGES_PER_PAGE * (_currentMessagesPage - 2)
        });
      }
    }

    /// <summary>
    /// Takes the clicked row's view model through its Binder. Rows that have been reset
    /// (FriendMessage null) are ignored.
    /// </summary>
    public void OnMessageClicked(GameObject go) {
      var vm = go.GetComponent<Binder>().GetViewModel();
      var viewModel = vm as FriendMessageViewModel;
      if (viewModel.FriendMessage != null) {
        SelectMessage(viewModel.FriendMessage);
      }
    }

    /// <summary>
    /// Only requests the message by id. The read view opens when FriendMessageReceivedMessage
    /// arrives and reaches OnMessageReceived.
    /// </summary>
    private void SelectMessage(IFriendMessage message) {
      _manager.GetType().GetMethod("GetMessage").Invoke(_manager, new object[] {
        message.Id
      });
    }

    /// <summary>
    /// Copies the selected message into the read labels. It does nothing until OnMessageReceived
    /// has set _selectedMessage.
    /// </summary>
    private void RefreshDetails() {
      if (_selectedMessage == null) {
        return;
      }
      ReadSubject.text = _selectedMessage.Title;
      ReadDate.text = DateUtils.MessageDateString(_selectedMessage.Created);
      ReadContent.text = _selectedMessage.Data;
      ReadCorrespondent.text = _selectedMessage.Correspondent;
    }

    public void OnAnswerMessageClicked() {
      if (_selectedMessage != null) {
        // The correspondent is captured before SetState, because SetState clears WriteRecipient.
        // The value is written back afterwards.
        var x = _selectedMessage.Correspondent;
        SetState(State.WriteMessage);
        WriteRecipient.value = x;
        WriteRecipient.SaveValue();
      }
    }

    public void OnDeleteMessageClicked() {
      if (_selectedMessage != null) {
        // Only requests the deletion. OnMessageDeleted then reloads the current box.
        _manager.GetType().GetMethod("DeleteMessage").Invoke(_manager, new object[] {
          _selectedMessage.Id
        });
      }
    }

    public void OnDeleteMessagesClicked() {
      // Collects ids from every row view model under the swipe list that has its delete box
      // ticked, and unticks each one. No request is sent if nothing was ticked. The button is
      // disabled and its label reset to 0 in every case.
      var allVms = SwipeListConfig.GetComponentsInChildren<FriendMessageViewModel>();
      var ids = new List<int>();
      foreach (var vm in allVms) {
        if (vm.DeleteBox.value) {
          ids.Add(vm.FriendMessage.Id);
          vm.DeleteBox.value = false;
        }
      }
      if (ids.Count > 0) {
        _manager.GetType().GetMethod("DeleteMessages").Invoke(_manager, new object[] { ids.ToArray() });
      }

      DeleteMessagesButton.isEnabled = false;
      var l = DeleteMessagesButton.GetComponentInChildren<UILabel>();
      if (l != null) {
        l.text = Loca.Get("friends_messages_list_button_delete_selected", new [] {"count", "0"});
      }
    }

    public void OnWriteMessageClicked() {
      SetState(State.WriteMessage);
    }

    public void OnCloseWriteClicked() {
      SetState(State.Overview);
    }

    public void OnCloseReadClicked() {
      SetState(State.Overview);
    }

    public void OnSendMessageClicked() {
      if (_isMultiMessage) {
        // Mass mail skips the recipient check, because the recipients come from _recipients. A
        // subject or content left empty or equal to its placeholder shows an error popup and sends
        // nothing.
        if (WriteSubject == null || WriteSubject.value.Length == 0 || WriteSubject.value == WriteSubject.defaultText) {
          ShowPopup(_loca.GetString("friends_view_model_empty_subject"), null, "error");
          return;
        }
        if (WriteContent == null || WriteContent.value.Length == 0 || WriteContent.value == WriteContent.defaultText) {
          ShowPopup(_loca.GetString("friends_view_model_empty_content"), null, "error");
          return;
        }
        // Disabling the button blocks repeat sends. OnMessageCreated turns it back on for every
        // result, success or error.
        SendMessageButton.isEnabled = false;
        _manager.GetType().GetMethod("SendMessage", new [] { typeof(int[]), typeof(string), typeof(string)}).Invoke(_manager, new object[] { _recipients, WriteSubject.value, WriteContent.value });
      }else {
        if (WriteRecipient == null || WriteRecipient.value.Length == 0 || WriteRecipient.value == WriteRecipient.defaultText) {
          ShowPopup(_loca.GetString("friends_view_model_empty_recipient"), null, "error");
          return;
        }
        if (WriteSubject == null || WriteSubject.value.Length == 0 || WriteSubject.value == WriteSubject.defaultText) {
          ShowPopup(_loca.GetString("friends_view_model_empty_subject"), null, "error");
          return;
        }
        if (WriteContent == null || WriteContent.value.Length == 0 || WriteContent.value == WriteContent.defaultText) {
          ShowPopup(_loca.GetString("friends_view_model_empty_content"), null, "error");
          return;
        }
      SendMessageButton.isEnabled = false;
        _manager.GetType().GetMethod("SendMessage", new [] { typeof(string), typeof(string), typeof(string)}).Invoke(_manager, new object[] { WriteRecipient.value, WriteSubject.value, WriteContent.value });
      }
    }

    public void WriteMessageToFriend(string name) {
      // The order matters: OnWriteMessageClicked goes through SetState, which empties
      // WriteRecipient, so the name has to be set afterwards.
      OnWriteMessageClicked();
      WriteRecipient.value = name;
    }

    /// <summary>
    /// Must be called after the switch to the write state, because SetState resets _isMultiMessage
    /// and re-enables WriteRecipient. Names are joined with ", " and the final separator is cut
    /// off, so Ann and Bo give "Ann, Bo". An empty list leaves an empty id array and changes
    /// nothing else.
    /// </summary>
    public void SetRecipients(List<IFriend> list) {
      _recipients = new int[list.Count];
      if (list.Count > 0) {
        var names = string.Empty;
        int i = 0;
        foreach (var recipient in list) {
          names = names + recipient.Name + ", ";
          _recipients[i] = recipient.Id;
          i++;
        }
        names = names.Substring(0, names.Length - 2);
        WriteRecipient.value = names;
        _isMultiMessage = true;
        WriteRecipient.enabled = false;
      }
    }

    /// <summary>
    /// The reset of the write inputs, the mass-mail panel and the multi flag runs on every call.
    /// The panel switch and the requests below run only when the state actually changes.
    /// </summary>
    private void SetState(State state) {
      _isMultiMessage = false;
      WriteRecipient.enabled = true;
      MassMailSelection.gameObject.SetActive(false);
      WriteRecipient.value = string.Empty;
      WriteContent.value = string.Empty;
      WriteSubject.value = string.Empty;
      if (state != lastState) {
        lastState = state;
        switch (state) {
          case State.Overview:
            Overview.gameObject.SetActive(true);
            WriteMessage.gameObject.SetActive(false);
            ReadMessage.gameObject.SetActive(false);
            // The overview always requests the inbox listing through the parameterless
            // GetInboxMessages. The title follows _currentBox.
            _manager.GetType().GetMethod("GetInboxMessages", new Type[] { }).Invoke(_manager, null);
            Title.text = _loca.GetString(_currentBox == MessageBoxType.Inbox ? "friends_message_read_inbox_title" : "friends_message_read_outbox_title");
            break;
          case State.WriteMessage:
            Overview.gameObject.SetActive(false);
            WriteMessage.gameObject.SetActive(true);
            ReadMessage.gameObject.SetActive(false);
            Title.text = _loca.GetString("friends_message_write_head");
            break;
          case State.ReadOwnMessage:
          case State.ReadFriendMessage:
            // The answer button is shown only for messages from someone else. The delete button's
            // y position depends on which read state is active.
            ReadAnswerButton.gameObject.SetActive(state == State.ReadFriendMessage);
            float y;
            if (state == State.ReadFriendMessage) {
              y = -617f;
            } else {
              y = -550f;
            }
            ReadDeleteButton.gameObject.transform.localPosition = new Vector3(11f, y, 0f);
            Overview.gameObject.SetActive(false);
            WriteMessage.gameObject.SetActive(false);
            ReadMessage.gameObject.SetActive(true);
            // The old content is cleared here. OnMessageReceived fills it again through
            // RefreshDetails after this call.
            ReadContent.text = string.Empty;
            Title.text = _loca.GetString(_currentBox == MessageBoxType.Inbox ? "friends_message_read_inbox_title" : "friends_message_read_outbox_title");
            break;
        }
      }
    }

    private void UpdateFriendMessage(FriendMessageViewModel vm, IFriendMessage data, int index) {
      vm.FriendMessage = data;
    }

    private void ResetFriendMessage(FriendMessageViewModel vm, int index) {
      vm.FriendMessage = null;
    }

    private void RefreshMessages(IEnumerable<IFriendMessage> messages, int offset, int total) {
      // Turns the reply's offset into a 1-based page. Offset 8 gives floor(8 / 4) + 1 = 3.
      _currentMessagesPage = (int)(Math.Floor((float)offset/MESSAGES_PER_PAGE)) + 1;
      // With total 9 this is floor(8 / 4) + 1 = 3 pages. With total 0, Max(0, floor(-1 / 4)) + 1 =
      // 1, so an empty box still counts as one page and the pager is hidden.
      var totalPages = Math.Max(0, Math.Floor((double) (total - 1)/MESSAGES_PER_PAGE)) + 1;
      PagerLabel.transform.parent.gameObject.SetActive(totalPages > 1);
      if (PagerLabel != null) {
        PagerLabel.text = _currentMessagesPage + " / " + totalPages;
      }
      // Only the boundary pages disable a button. Page 1 has no previous and the last page has no
      // next, which keeps the offsets computed in OnPreviousPage from going negative.
      PagerPrevious.isEnabled = _currentMessagesPage > 1;
      PagerNext.isEnabled = _currentMessagesPage < totalPages;
      _pageContentProvider.UpdateData(messages);
      SwipeListConfig.UpdateDataProvider(_pageContentProvider);
    }

    /// <summary>
    /// Counting is deferred to the end of the frame. It then counts every ticked row under the
    /// swipe list, enables the bulk delete button only if at least one is ticked, and puts the
    /// count into its label.
    /// </summary>
    public void OnDeleteChecked(GameObject go) {
      StartCoroutine(DelayedCountCheckedMessages());
    }

    private IEnumerator DelayedCountCheckedMessages() {
      yield return new WaitForEndOfFrame();
      var vms = SwipeListConfig.GetComponentsInChildren<FriendMessageViewModel>();
      var numChecked = 0;
      foreach (var vm in vms) {
        if (vm.DeleteBox.value) {
          numChecked++;
        }
      }
      DeleteMessagesButton.isEnabled = numChecked > 0;
      var l = DeleteMessagesButton.GetComponentInChildren<UILabel>();
      if (l != null) {
        l.text = Loca.Get("friends_messages_list_button_delete_selected", new [] {"count", string.Empty + numChecked});
      }
    }

    private void OnMessagesChanged(FriendMessagesChangedMessage msg) {
      if (msg.Type == MessageBoxType.Inbox) {
        UpdateInboxMessages(msg.Messages, msg.Offset, msg.Total);
      } else {
        UpdateOutboxMessages(msg.Messages, msg.Offset, msg.Total);
      }
    }

    /// <summary>
    /// Turns the send result into a popup. Only SUCCESS adds a header, uses the "message_check"
    /// popup type and switches to the outbox. Every other case shows an "error" popup with its own
    /// text. Unlisted results fall back to the not-sent text.
    /// </summary>
    private void OnMessageCreated(FriendMessageCreatedMessage msg) {
      string header = null;
      string message;
      var popupType = "error";
      switch (msg.Result) {
        case CreateMessageResult.SUCCESS:
          message = _loca.GetString("friends_view_model_message_sended");
          header = _loca.GetString("friends_view_model_success");
          popupType = "message_check";
          ShowBox(MessageBoxType.Outbox);
          break;
        case CreateMessageResult.ERROR_UNKNOWN_RECIPIENT:
          message = _loca.GetString("friends_view_model_recipient_unknown");
          break;
        case CreateMessageResult.ERROR_DEACTIVATED:
          message = _loca.GetString("friends_view_model_message_not_sended");
          break;
        case CreateMessageResult.ERROR_CONNECTION_FAULT:
          message = _loca.GetString("friends_view_model_message_guild_disabled");
          break;
        case CreateMessageResult.ERROR_SPAM:
          message = _loca.GetString("friends_view_model_message_spam");
          break;
        case CreateMessageResult.ERROR_DOUBLE:
          message = _loca.GetString("friends_view_model_message_double");
          break;
        case CreateMessageResult.ERROR_IGNORE:
          message = _loca.GetString("friends_view_model_message_ignore");
          break;
        case CreateMessageResult.ERROR_BLOCKED:
          message = _loca.GetString("friends_view_model_message_blocked");
          break;
        default:
          message = _loca.GetString("friends_view_model_message_not_sended");
          break;
      }
      ShowPopup(message, header, popupType);
      SendMessageButton.isEnabled = true;
    }

    private void OnMessageDeleted(FriendMessageDeletedMessage msg) {
      // Clearing lastType makes ShowBox reload the box whose tab is active, even though it is
      // already the current one.
      lastType = MessageBoxType.None;
      ShowBox(InboxTab.value ? MessageBoxType.Inbox : MessageBoxType.Outbox);
    }

    private void OnMessageReceived(FriendMessageReceivedMessage msg) {
      // The message counts as the user's own when its Sender equals the logged-in username. That
      // decides between the two read states and so whether the answer button appears.
      var username = _userManager.User.Username;
      SetState(msg.Message.Sender.Equals(username) ? State.ReadOwnMessage : State.ReadFriendMessage);
      // The message is assigned after SetState, because the read-state switch clears ReadContent.
      // RefreshDetails then fills it.
      _selectedMessage = msg.Message;
      RefreshDetails();
    }

    private enum State {
      Overview,

      WriteMessage,

      ReadOwnMessage,

      ReadFriendMessage,

      /// <summary>
      /// Sentinel meaning no panel has been applied yet. SetState never switches to it.
      /// </summary>
      None
    }
  }

  public class FriendStarLog : ViewModelBehavior {
    /// <summary>
    /// Number of days the log lists. Refresh pads with empty days or cuts the list down to exactly
    /// this count.
    /// </summary>
    public int MaximumStarLogEntries = 42;

    public SwipeListConfig SwipeListConfig;

    public UILabel FriendLevel;

    public UILabel FriendName;

    public AvatarViewModel Avatar;

    private IFriendsManager _manager;

    private GalsaNia.Quatatia.Modules.Cards.ICardManager _cards;

    private IFriend _friend;

    private VOFriendStarLogEntry[] _entries;

    private SwipeListContentProvider<FriendStarLogEntryViewModel, VOFriendStarLogEntry> _dataProvider;

    /// <summary>
    /// The setter needs OnAwake to have run, since HideLogEntries uses _dataProvider. It requests
    /// the friend's log from the manager, fills the level, name and avatar where those widgets are
    /// set, and empties the list until OnLogEntriesChanged delivers the entries.
    /// </summary>
    public IFriend Friend {
      get {
        return _friend;
      }
      set {
        _friend = value;
        _manager.GetFriendStarLogJobs(Friend);
        if (FriendLevel != null) {
          FriendLevel.text = Loca.Get("story_task_view_model_level", new[] { "level", string.Empty + _friend.Level });
        }
        if (FriendName != null) {
          FriendName.text = Loca.Get("friends_star_log_head", new[] { "username", _friend.Name });
        }
        if (Avatar != null) {
          Avatar.Card = _cards.GetCard(_friend.AvatarId);
        }
        HideLogEntries();
      }
    }

    private void HideLogEntries() {
      var entries = new List<VOFriendStarLogEntry>();
      _dataProvider.UpdateData(entries);
      SwipeListConfig.UpdateDataProvider(_dataProvider);
    }

    protected override void registerServices() {
      base.registerServices();
      _manager = _serviceLocator.GetService<IFriendsManager>();
      _cards = _serviceLocator.GetService<GalsaNia.Quatatia.Modules.Cards.ICardManager>();
    }

    protected override void Init() {
      base.Init();
      AddSubscribtionForCleanup(_bus.Subscribe<FriendStarLogEntriesChangedMessage>(OnLogEntriesChanged));
    }

    public override void OnAwake() {
      base.OnAwake();
      _dataProvider = new SwipeListContentProvider<FriendStarLogEntryViewModel, VOFriendStarLogEntry>(SwipeListConfig);
      _dataProvider.UpdateDelegate = UpdateEntry;
      _dataProvider.ResetDelegate = ResetEntry;
    }

    private void OnLogEntriesChanged(FriendStarLogEntriesChangedMessage m) {
      _entries = m.Entries;
      Refresh();
    }

    /// <summary>
    /// Starting today and going back one day at a time, it adds an empty entry for each date with
    /// no entry until there are MaximumStarLogEntries. Entries are then sorted newest first and the
    /// first MaximumStarLogEntries are kept. With two real entries and a limit of 42, 40
    /// placeholder days are added. With 50 real entries nothing is added and the newest 42 remain.
    /// </summary>
    private void Refresh() {
      var entries = _entries.ToList();
      var curr = DateTime.Now;
      while (entries.Count < MaximumStarLogEntries) {
        // Days are matched on year and day of year, so a real entry at any time of that day counts
        // and that date gets no placeholder.
        if (!entries.Any(e => (e.date.DayOfYear == curr.DayOfYear) && (e.date.Year == curr.Year))) {
          entries.Add(new VOFriendStarLogEntry {
            date = curr
          });
        }
        curr = curr.Subtract(TimeSpan.FromDays(1));
      }
      entries.Sort((a, b) => b.date.CompareTo(a.date));
      var range = entries.GetRange(0, Math.Min(MaximumStarLogEntries, entries.Count));
      _dataProvider.UpdateData(range);
      SwipeListConfig.UpdateDataProvider(_dataProvider);
    }

    private void UpdateEntry(FriendStarLogEntryViewModel m, VOFriendStarLogEntry e, int index) {
      m.LogEntry = e;
    }

    private void ResetEntry(FriendStarLogEntryViewModel m, int index) {
      m.LogEntry = null;
    }
  }

  public class FriendStarViewModel : MonoBehaviour {
    public UISprite Sprite;

    private float _starValue;

    private bool _init;

    public float StarValue {
      get {
        return _starValue;
      }
      set {
        // Clamps the value to the range 0 to 1, so 1.7 becomes 1 and -0.5 becomes 0. Each
        // assignment refreshes the sprite.
        _starValue = value > 1f ? 1f : value < 0f ? 0f : value;
        Refresh();
      }
    }

    private void Awake() {
      Sprite.spriteName = "freundschaftsstern02";
    }

    /// <summary>
    /// Exactly 1 and exactly 0 get their own sprites, and any value in between uses a third. The
    /// effect and fade-in run only after the first Refresh (_init), and only when the sprite
    /// changes to one other than the zero-value sprite. In every other case alpha is set straight
    /// to 1.
    /// </summary>
    private void Refresh() {
      string name;
      if (StarValue == 1f) {
        name = "freundschaftsstern01";
      } else if (StarValue == 0f) {
        name = "freundschaftsstern02";
      } else {
        name = "freundschaftsstern04";
      }
      if (name != Sprite.spriteName && name != "freundschaftsstern02" && _init) {
        GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.StarCollectedEffect) {
          ScreenWorldPosition = transform.position
        });
        Sprite.alpha = 0f;
        StartCoroutine(FadeIn());
      } else {
        Sprite.alpha = 1f;
      }
      _init = true;
      Sprite.spriteName = name;
    }

    /// <summary>
    /// Waits 0.8 seconds, then each frame closes 30% of the remaining gap to full alpha, so 0 goes
    /// to 0.3 and then 0.51.
    /// </summary>
    private IEnumerator FadeIn() {
      yield return new WaitForSeconds(0.8f);
      while (Sprite.alpha < 1f) {
        yield return null;
        Sprite.alpha = Mathf.Lerp(Sprite.alpha, 1f, 0.3f);
      }
    }
  }

  public class FriendStars : MonoBehaviour {
    public int MaxStars = 9;

    public GalsaNia.Scripts.Layout.LayoutGroup StarGroup;

    public GameObject StarPrefab;

    private FriendStarViewModel[] _starVms;

    /// <summary>
    /// A negative value only creates the stars and leaves their values untouched.
    /// </summary>
    public void Init() {
      Refresh(-1f);
    }

    public void Refresh(float value) {
      // Creates MaxStars child stars under StarGroup on first use. Later calls reuse them.
      if (_starVms == null) {
        _starVms = new FriendStarViewModel[MaxStars];
        for (int i = 0; i < MaxStars; i++) {
          _starVms[i] = NGUITools.AddChild(StarGroup.gameObject, StarPrefab).GetComponent<FriendStarViewModel>();
        }
      }
      if (value >= 0f) {
        for (int i = 1; i <= MaxStars; i++) {
          // Star i receives value - i + 1, which StarValue clamps to the range 0 to 1. For 3.5,
          // stars 1 to 3 are full, star 4 gets 0.5 and stars 5 to 9 get 0.
          _starVms[i - 1].StarValue = value - i + 1f;
        }
      }
      StarGroup.repositionNow = true;
    }
  }

  public class FriendSuggestionViewModel : ViewModelBehavior {

    public UILabel FriendName;

    public UILabel FriendLevel;
    public UIButton InviteButton;
    public CardImage UserAvatar;
    private IFriendsManager _manager;
    private VOFriendSuggestion _vo;
    private GalsaNia.Quatatia.Modules.Cards.ICardManager _cards;

    public FriendSuggestionViewModel(VOFriendSuggestion vo) {
      _vo = vo;
    }

    public VOFriendSuggestion Vo {
      get {
        return _vo;
      }
      set {
        _vo = value;
        Refresh();
      }
    }

    protected override void Init() {
      base.Init();
      _cards = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Cards.ICardManager>();
    }

    public override void OnAwake() {
      base.OnAwake();
      Refresh();
    }

    /// <summary>
    /// Each widget that is set is shown only when a suggestion is present. The avatar also needs
    /// the card manager, which Init resolves.
    /// </summary>
    private void Refresh() {
      if (FriendName != null) {
        if (_vo != null) {
          FriendName.gameObject.SetActive(true);
          FriendName.text = _vo.Name;
        } else {
          FriendName.gameObject.SetActive(false);
        }
      }
      if (FriendLevel != null) {
        if (_vo != null) {
          FriendLevel.gameObject.SetActive(true);
          FriendLevel.text = _vo.Level.ToString();
        } else {
          FriendLevel.gameObject.SetActive(false);
        }
      }
      if (InviteButton != null) {
        if (_vo != null) {
          InviteButton.gameObject.SetActive(true);
        } else {
          InviteButton.gameObject.SetActive(false);
        }
      }
      if (UserAvatar != null) {
        if (_vo != null && _cards != null) {
          UserAvatar.gameObject.SetActive(true);
          UserAvatar.Card = _cards.GetCard(_vo.AvatarId);
        } else {
          UserAvatar.gameObject.SetActive(false);
        }
      }
    }

    public void InviteFriend() {
      // Closes the current popup first. The friends manager is resolved on first use, and the
      // invite is then validated by the suggestion's name.
      _bus.Publish(new CloseCurrentPopupMessage(this));
      if (_manager == null) {
        _manager = _serviceLocator.GetService<IFriendsManager>();
      }
      _manager.ValidateInvite(_vo.Name);
    }
  }
}
