/*
 * Shows one card in an NGUI widget, and adds a level-up variant that animates the card in.
 * Assigning Card stores the card, sets BaseName and calls Refresh. Refresh fetches the
 * localization and level services on first use, works out Locked and MayUnlock from the card's
 * price and the user's level, and fills the labels, sprites and child objects that are assigned;
 * most unassigned ones are skipped. Setting IsActiveInSwipeList only raises a flag, and Update
 * reads it on a later frame to rebuild BaseName with an active or inactive suffix.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System.Collections;
using System.Linq;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

public class CardViewModel : ViewModelBehavior {
	public UILabel Title;
	public UILabel Count;
	public UILabel NeededEnclosureSpace;
	public UILabel Rarity;
	public UILabel CardDescription;
	public CurrencyLabel CurrencyLabel;
	public GalsaNia.Quatatia.Modules.Cards.Scripts.LockComponent Lock;
	public UISprite Background;
	public UIToggle Toggle;
	public GalsaNia.Quatatia.Modules.Cards.Scripts.AnimalInfoComponent AnimalInfo;
	public GameObject NewLabel;
	public GameObject InPark;
	public GameObject StateOccupied;
	public GameObject StateEmpty;
	public UISprite SelectedSprite;
	public ToolTip ToolTip;
	public UILabel StackSize;
	public UISprite PartsSprite;
	public UILabel PartsLabel;

	[HideInInspector]
	private bool _activeInSwipeList = false;

	private bool _activeChanged;    //we want to give other scripts the chance to change the base name first, so that at the next frame we decide if we show _active or _inactive in the name

	public bool IsActiveInSwipeList {
		get {
			return _activeInSwipeList;
		}
		set {
			_activeInSwipeList = value;
			_activeChanged = true;
		}
	}

	public bool Locked { get; private set; }

	public bool MayUnlock { get; set; }

	public bool Selected {
		get { return Toggle.value; }
		set {
			Toggle.value = value;
			if ( SelectedSprite != null ) {
				SelectedSprite.gameObject.SetActive( value );
			}
		}
	}

	/// <summary>
	/// Write-only; it turns the toggle's collider on or off so that clicks reach the toggle or stop
	/// reaching it.
	/// </summary>
	public bool Selectable {
		set {
			if ( Toggle != null ) {
				Toggle.collider.enabled = value;
			}
		}
	}

	protected ILocalization Localizer;

	private IUserLevelProvider _levelProvider;

	private GalsaNia.Quatatia.Modules.Cards.ICard _card;

	private CardBarDragItem _dragItem;

	public string BaseName;

	public virtual GalsaNia.Quatatia.Modules.Cards.ICard Card {
		get {
			return _card;
		}
		set {
			// The drag item is reset only when an existing card is cleared or replaced by one with
			// a different Id, so reassigning the same card keeps its drag state.
			if ( _card != null && ( value == null || _card.Id != value.Id ) ) {
				if ( DragItem != null ) {
					DragItem.Reset();
				}
			}

			_card = value;
			BaseName = ( _card != null ) ? _card.name : string.Empty;
			Refresh();
		}
	}

	public CardBarDragItem DragItem {
		get {
			// The result is cached only once it is found; while there is no CardBarDragItem child,
			// each access searches the children again.
			if ( _dragItem == null ) {
				_dragItem = GetComponentInChildren<CardBarDragItem>();
			}
			return _dragItem;
		}
		set { _dragItem = value; }
	}

	public virtual void Refresh() {

		// With no card, the empty-state object is shown if there is one, and otherwise the whole
		// widget is hidden. StateOccupied must be assigned whenever StateEmpty is.
		if ( Card == null ) {
			if ( Title != null ) {
				Title.text = string.Empty;
			}
			if ( StateEmpty != null ) {
				StateOccupied.SetActive( false );
				StateEmpty.SetActive( true );
			} else {
				gameObject.SetActive( false );
			}
			return;
		}
		if ( StateEmpty != null ) {
			StateOccupied.SetActive( true );
			StateEmpty.SetActive( false );
		} else {
			gameObject.SetActive( true );
		}

		// Both markers start hidden here; the shop view turns them back on after calling this
		// method.
		if ( InPark != null ) {
			InPark.gameObject.SetActive( false );
		}
		if ( NewLabel != null ) {
			NewLabel.gameObject.SetActive( false );
		}


		// The services are looked up once and kept for later refreshes.
		if ( Localizer == null ) {
			Localizer = ServiceLocator.Instance.GetService<ILocalization>();
		}

		if ( _levelProvider == null ) {
			_levelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
		}

		if ( Card.Price == null ) {
			Logger.Log( "[Error:r]Price on Card is null: " + Card.Id, GalsaNia.Core.Utils.LogLevel.Error );
		}
		// Reads ManuallyUnlocked through reflection, so the card's runtime type must expose a
		// public bool property with that name.
		bool isManuallyUnlocked = (System.Boolean)Card.GetType().GetProperty( "ManuallyUnlocked" ).GetGetMethod().Invoke( Card, null );
		// Example: with MinLevel 10, user level 7 and no manual unlock, Locked is true, and
		// MayUnlock is true only if the gap of 3 is within the configured maximum difference. A
		// manual unlock clears both.
		Locked	   = ( !isManuallyUnlocked && ( Card.Price == null || Card.Price.MinLevel > _levelProvider.Level.Level ) );
		MayUnlock  = Locked && Card.Price != null && ( Card.Price.MinLevel - _levelProvider.Level.Level ) <= Const.Get( "unlock_shop_card_max_level_difference" );

		if ( Lock != null ) {
			Lock.Locked		= Locked;
			Lock.MayUnlock  = MayUnlock;
			// A missing price, logged above, shows level 0.
			Lock.MinLevel	= Card.Price != null ? Card.Price.MinLevel : 0;
		}

		if ( Background != null ) {
			Background.spriteName = Locked ? "card_small_i" : "card_small";
			Background.Update();
		}

		// Takes the first CardImage among the children, inactive ones included; for a card part it
		// shows the card that the parts redeem into rather than the part itself.
		var cardImage = GetComponentsInChildren<CardImage>( true ).FirstOrDefault();
		if ( cardImage != null ) {
			if ( Card.HasCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>() ) {
				cardImage.Card = Card.GetCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>().RedeemCard;
			} else {
				cardImage.Card = Card;
			}
		}

		if ( PartsLabel != null ) {
			if ( Card.HasCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>() ) {
				PartsLabel.gameObject.SetActive( true );
				PartsLabel.text = Card.GetCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>().parts.ToString();
				if ( PartsSprite != null ) {
					PartsSprite.gameObject.SetActive( true );
				}
			} else {
				PartsLabel.gameObject.SetActive( false );
				if ( PartsSprite != null ) {
					PartsSprite.gameObject.SetActive( false );
				}
			}
		}

		if ( NeededEnclosureSpace != null ) {
			// When a parts label exists, it takes the slot and part cards hide this label.
			// Otherwise the value depends on the card type: required space for animals, free space
			// for enclosures and dimension for enclosure objects.
			if ( Card.HasCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>() && PartsLabel != null ) {
				NeededEnclosureSpace.gameObject.SetActive( false );
			} else if ( Card.type == GalsaNia.Quatatia.Modules.Cards.CardType.Animal ) {
				NeededEnclosureSpace.gameObject.SetActive( true );
				NeededEnclosureSpace.text = Card.GetCardInfo<GalsaNia.Quatatia.Modules.Breeding.BreedingCardInfo>().RequiredSpace;
			} else if ( Card.type == GalsaNia.Quatatia.Modules.Cards.CardType.Enclosure ) {
				NeededEnclosureSpace.gameObject.SetActive( true );
				NeededEnclosureSpace.text = Card.FreeSpace;
			} else if ( Card.type == GalsaNia.Quatatia.Modules.Cards.CardType.Enclosure_Object ) {
				NeededEnclosureSpace.gameObject.SetActive( true );
				NeededEnclosureSpace.text = Card.Dimension;
			} else {
				NeededEnclosureSpace.gameObject.SetActive( false );
			}
		}

		if ( Title != null ) {
			if ( Card.HasCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>() ) {
				Title.text = Card.Translation;
			} else if ( !string.IsNullOrEmpty( Card.name ) ) {
				Title.text = GalsaNia.Quatatia.Services.Loca.Get( GalsaNia.Quatatia.Modules.Cards.CardUtils.GetLocaString( Card ) );
			} else {
				Title.text = string.Empty;
			}

			TextUtils.MakeTextFit( Title );
		}
		if ( Count != null ) {
			// A count of 0 hides the label, but its text is still set, for example to "0x".
			Count.gameObject.SetActive( Card.Count > 0 );
			Count.text = Card.Count + "x";
		}

		if ( Rarity != null ) {
			Rarity.text = "Rarity: " + Card.rarity.ToString();
		}

		if ( AnimalInfo != null ) {
			AnimalInfo.Card = Card;
		}

		if ( CardDescription != null ) {
			// AnimalInfo has just received the card, so its active state at this point decides
			// whether the plain description is shown in its place.
			if ( AnimalInfo == null || !AnimalInfo.gameObject.activeSelf ) {
				CardDescription.gameObject.SetActive( true );
				if ( !string.IsNullOrEmpty( Card.name ) ) {
					Localizer.GetStringLazyInit<UILabel>( CardDescription, label => label.text, Card.name + "_description" );
				} else {
					Localizer.GetStringLazyInit<UILabel>( CardDescription, label => label.text, string.Empty );
				}
			} else {
				CardDescription.gameObject.SetActive( false );
			}
		}

		if ( CurrencyLabel != null ) {
			CurrencyLabel.Price = Card.Price;
		}

		if ( ToolTip != null ) {
			if ( !string.IsNullOrEmpty( Card.name ) ) {
				// Joins the translated name, the tooltip's body keyword and the localized
				// description; a card with no name gets an empty tooltip.
				ToolTip.Text = _card.Translation + ToolTip.ToolTipBodyKeyword + GalsaNia.Quatatia.Services.Loca.Get( _card.name + "_description" );
			} else {
				ToolTip.Text = string.Empty;

			}
		}

		if ( StackSize != null ) {
			// Hidden for a stack of 1; a stack of 5 shows "5x".
			StackSize.gameObject.SetActive( _card.stack_size != 1 );
			StackSize.text = _card.stack_size + "x";
		}
	}

	private void Update() {
		if ( _activeChanged ) {
			// Replaces the BaseName that the Card setter wrote with the card name plus "_active"
			// or "_inactive"; with no card it becomes empty.
			BaseName = _card != null ? _card.name + ( IsActiveInSwipeList ? "_active" : "_inactive" ) : string.Empty;
			_activeChanged = false;
		}
	}

	public void Activate() {
	}

	/// <summary>
	/// Updates only the count label when just the quantity changed. Card must be set whenever a
	/// Count label is assigned.
	/// </summary>
	public void RefreshCount() {
		if ( Count != null ) {
			Count.gameObject.SetActive( Card.Count > 0 );
			Count.text = Card.Count + "x";
		}
	}
}


/// <summary>
/// A card view shown after a level-up that plays its spawn animation after a delay and can open the
/// card in the shop.
/// </summary>
public class LevelUpCardViewModel : CardViewModel {
	public Animation SpawnAnimation;
	public ParticleSystem SpawnEffect;

	public void SpawnCard( float delay ) {
		//make sure that the mesh is transparent at the beginning 
		SpawnAnimation.gameObject.SampleAnimation( SpawnAnimation.clip, 0 );
		// The wait runs as a coroutine, so the delay is measured in scaled game time and ends
		// early if this object is deactivated.
		StartCoroutine( DelayedSpawnCard( delay ) );
	}

	private IEnumerator DelayedSpawnCard( float delay ) {
		yield return new WaitForSeconds( delay );
		SpawnAnimation.Play();
	}

	/// <summary>
	/// Stops any running clip and samples its last frame, which leaves the card in the clip's end
	/// pose.
	/// </summary>
	public void Reset() {
		SpawnAnimation.Rewind();
		SpawnAnimation.Stop();
		SpawnAnimation.gameObject.SampleAnimation( SpawnAnimation.clip, SpawnAnimation.clip.length );
	}

	/// <summary>
	/// The sender argument is not used.
	/// </summary>
	public void ShowCardEffect( GameObject sender ) {
		SpawnEffect.Play();
	}

	public void ShowInShop() {
		// Does nothing during the tutorial. Otherwise it closes the current popup first, then
		// publishes navigation to the shop window, filtered to this card's type and category and
		// carrying the card's Id.
		if ( !ServiceLocator.Instance.GetService<ITutorialManager>().InTutorial ) {
			ServiceLocator.Instance.GetService<IMessageBus>().Publish<CloseCurrentPopupMessage>( new CloseCurrentPopupMessage( this ) );
			GalsaNia.Quatatia.Modules.Cards.ShopWindowAction action = new GalsaNia.Quatatia.Modules.Cards.ShopWindowAction() {
				Filter = new GalsaNia.Quatatia.Modules.Cards.CardFilter( Card.type, Card.category ),
				CardId = Card.Id
			};
			Navigate navigation = new Navigate( this, typeof( ShopWindow ), NavigateAction.Show, WindowMode.RessourcesUsable, action, true );
			ServiceLocator.Instance.GetService<IMessageBus>().Publish( navigation );
		}
	}
}
