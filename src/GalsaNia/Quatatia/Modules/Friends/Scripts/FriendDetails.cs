/*
 * Shows a friend's profile. Setting Friend runs Refresh, which writes the name, level, zoo size,
 * animal counts per rarity, baby count, note and avatar into whichever widgets are assigned and
 * skips null ones. The note input can be edited: OnSaveNote sends the new text through the friends
 * manager and keeps the save button disabled until a FriendNoteChangedMessage arrives and clears
 * the block. The message subscription is made in registerServices and disposed in OnDestroy.
 */
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using System;
using System.Linq;
using Galsania.Quatatia.Modules.Friends.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendDetails : ViewModelBehavior
	{
		public UILabel Title;
		public UILabel Level;
		public UILabel Size;

		public UILabel Rarity1Count;
		public UILabel Rarity2Count;
		public UILabel Rarity3Count;
		public UILabel Rarity4Count;
		public UILabel RarityBabyCount;

		public UIInput Note;
		public UIButton SaveNoteButton;

		public AvatarViewModel Avatar;

		private IFriend _friend;
		private Services.ILocalization _loca;
		private IFriendsManager _manager;
		private ICardManager _cards;
		private bool _noteFieldBlocked;
		private Core.Messages.MessageSubscriptionToken _noteChangedToken;

		public IFriend Friend
		{
			get
			{
				return _friend;
			}
			set
			{
				_friend = value;
				Refresh();
			}
		}

		protected override void registerServices()
		{
			base.registerServices();
			_loca = _serviceLocator.GetService<Services.ILocalization>();
			_manager = _serviceLocator.GetService<IFriendsManager>();
			_cards = _serviceLocator.GetService<ICardManager>();

			// This token must be disposed to end the subscription; OnDestroy does that.
			_noteChangedToken = _bus.Subscribe<FriendNoteChangedMessage>(OnFriendNoteChanged);
		}

		private void OnDestroy()
		{
			_noteChangedToken.Dispose();
		}

		private void OnFriendNoteChanged(FriendNoteChangedMessage m)
		{
			_noteFieldBlocked = false;
			Refresh();
		}

		protected override void Init()
		{
			base.Init();
			// The save logic treats a value equal to this placeholder as no new note.
			Note.defaultText = _loca.GetString("friends_info_note");
		}

		public void OnSaveNote()
		{
			// A save happens only when a friend is set, the input differs from the stored note and
			// the input is not the placeholder text.
			if (Friend != null && Friend.Note != Note.value && Note.value != Note.defaultText)
			{
				_manager.UpdateNote(Friend.Id, (Note.value != Note.defaultText ? Note.value : string.Empty));

				// The input goes back to Friend.Note as it stands now; Refresh reloads it when the
				// change message arrives.
				Note.value = Friend.Note;
				UpdateSaveButton();

				// This stays true until OnFriendNoteChanged, so UpdateSaveButton keeps the button
				// disabled while the update is pending.
				_noteFieldBlocked = true;
			}
		}

		public void OnNoteChanged()
		{
			UpdateSaveButton();
		}

		private void Refresh()
		{
			if (Friend == null)
			{
				return;
			}

			if (Title != null)
			{
				Title.text = _loca.GetString("friends_info_head", "username", Friend.Name);
			}
			if (Level != null)
			{
                // Appending string.Empty turns the int into text.
                Level.text = Friend.Level + string.Empty;
			}
			if (Size != null)
			{
                // For ZooSize 12 the text shows "12" and uses key zoo_title_size_7, since every
                // size above 7 shares that title. Size 3 uses zoo_title_size_3.
                Size.text = _loca.GetString("friends_info_zoosize", "size", Friend.ZooSize + string.Empty)
				            + " (" + _loca.GetString("zoo_title_size_" + (Math.Min(7, Friend.ZooSize)))
				            + ")";
			}

			if (Rarity1Count != null)
			{
				Rarity1Count.text = Friend.GetAnimalCount(CardRarity.Common) + string.Empty;
			}
			if (Rarity2Count != null)
			{
				Rarity2Count.text = Friend.GetAnimalCount(CardRarity.Uncommon) + string.Empty;
			}
			if (Rarity3Count != null)
			{
				Rarity3Count.text = Friend.GetAnimalCount(CardRarity.Rare) + string.Empty;
			}
			if (Rarity4Count != null)
			{
				Rarity4Count.text = Friend.GetAnimalCount(CardRarity.Unique) + string.Empty;
			}
			if (RarityBabyCount != null)
			{
				RarityBabyCount.text = Friend.GetBabyCount() + string.Empty;
			}

			if (Note != null)
			{
				Note.value = Friend.Note;
			}

			Logger.Log("friends cardId: " + Friend.AvatarId);

			if (Avatar != null)
			{
				Avatar.Card = _cards.GetCard(Friend.AvatarId);
			}

			UpdateSaveButton();
		}

		private void UpdateSaveButton()
		{
			if (SaveNoteButton != null)
			{
				// The button is enabled only if nothing is blocked, a friend exists, the input
				// differs from the stored note and the input is not the placeholder.
				SaveNoteButton.isEnabled = !(_noteFieldBlocked || Friend == null || Friend.Note == Note.value || Note.value == Note.defaultText);
			}
		}
	}
}
