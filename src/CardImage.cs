/*
 * Shows either a card's image or an image looked up by name inside a UI container, scaled to fit.
 * Setting Card or ImageName reruns MakeFit, and Card takes precedence. The sprite arrives through
 * a callback registered on the animation frame, and InitSprite drops any result whose name is no
 * longer the one wanted. _currentSpriteName records what is displayed, so the same name is not
 * loaded twice.
 */
using System.Linq;

using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;

using UnityEngine;

public class CardImage : GalsaNia.Quatatia.Helper.ShrinkSpriteIntoContainer
{
	#region Private Fields

	ICard card;
	string _imageName;

	Sprite _sprite;

	#endregion Private Fields

	#region Public Constructors

	#endregion Public Constructors

	#region Public Properties

	public ICard Card
	{
		get
		{
			return card;
		}
		set
		{
			card = value;
			MakeFit();
		}
	}

	public string ImageName
	{
		get
		{
			return _imageName;
		}
		set
		{
			_imageName = value;
			MakeFit();
		}
	}

	/// <summary>
	/// When true, MakeFit tries the context-menu image first and falls back to the regular card
	/// image if none is returned.
	/// </summary>
	public bool UseCloseup = false;

	#endregion Public Properties

	#region Private Methods

	private void Awake ()
	{
	}

	#endregion Private Methods

	#region Protected Methods

	protected virtual SetAnimationFrame GetCardImageSprite (ICard card)
	{
		return CardUtils.GetCardImageSprite(Card);
	}
	protected virtual SetAnimationFrame GetCardCloseupSprite (ICard card)
	{
		return CardUtils.GetContextMenuImageSprite(Card);
	}

	protected virtual SetAnimationFrame GetCardImageSpriteByName (string name)
	{
		return CardUtils.GetImageSpriteByName(name);
	}

	protected override void MakeFit ()
	{
		
		if (Card == null && string.IsNullOrEmpty (ImageName)) {
			_sprite = null;
			if (FitSpriteIntoContainer()) {
				_currentSpriteName = string.Empty;
			}
			return;
		}
		
		if (Card != null) {
			if (_currentSpriteName == card.name) {
				return;
			}
			var expectedName = Card.name;
			SetAnimationFrame gottenSprite = null;

			if (UseCloseup) {
				gottenSprite = GetCardCloseupSprite(Card);
			}
			if (!UseCloseup || gottenSprite == null) {
				gottenSprite = GetCardImageSprite(Card);
			}
			
			if (gottenSprite != null) {
				gottenSprite.AddInitializationTarget(sprite => InitSprite(sprite, expectedName));
			} else {
				Logger.Log("[CardImage] No cardImage found for: " + card.name, LogLevel.Warning);
				_sprite = null;
				_currentSpriteName = string.Empty;
				// Clearing Card goes back through the setter into MakeFit, which then shows
				// ImageName if it is set or otherwise empties the image.
				Card = null;
			}
		} else if (!string.IsNullOrEmpty(ImageName)) {
			if (_currentSpriteName == ImageName) {
				return;
			}
			var expectedName = ImageName;
			var gottenSprite = GetCardImageSpriteByName(ImageName);
			if (gottenSprite != null) {
				gottenSprite.AddInitializationTarget(sprite => InitSprite(sprite, expectedName));
			} else {
				Logger.Log("[CardImage] No image found for: " + ImageName, LogLevel.Warning);
				_sprite = null;
				_currentSpriteName = string.Empty;
				// Clearing ImageName re-enters MakeFit, which takes the empty branch because Card
				// is null here, and clears the image.
				ImageName = string.Empty;
			}
		}
	}

	private void InitSprite(Sprite sprite, string name)
	{
		// Guards against late callbacks; if Card changes from "a" to "b" before the frame for "a"
		// arrives, that callback returns without touching the display.
		var wantedName = Card != null ? Card.name : ImageName;
		if (wantedName != name) {
			return;
		}
		if (sprite != null)
		{
			_sprite = Sprite.Create(sprite.texture, sprite.rect, Vector2.zero, 45f, 0, SpriteMeshType.FullRect);
			var rect = _sprite.textureRect;
			rect.Set(_sprite.rect.x, _sprite.rect.y, _sprite.rect.width, _sprite.rect.height);

			if (FitSpriteIntoContainer()) {
				_currentSpriteName = name;
			}
		}
	}

	[ContextMenu("Execute")]
	protected override bool FitSpriteIntoContainer ()
	{
		// Unity's overloaded bool check returns false once this component is destroyed, which a
		// late sprite callback can hit.
		if (!this) {
			return false;
		}
		
		// The container defaults to this object's own widget, but if that widget is itself a
		// UI2DSprite, the parent's widget is used instead.
		if (Container == null) {
			Container = GetComponent<UIWidget>();
			if (Container is UI2DSprite) {
				Container = transform.parent.GetComponent<UIWidget>();
			}
		}

		var spriteRenderer = Container.GetComponentsInChildren<UI2DSprite>(true).FirstOrDefault();
		if (_sprite != null && spriteRenderer != null) {
			float width = (int)_sprite.rect.width;
			float height = (int)_sprite.rect.height;
			// Width and height are truncated to whole pixels and passed by ref, so CalcIconBounds
			// can change them before they are applied.
			CalcIconBounds(ref width, ref height);
			spriteRenderer.SetDimensions((int)width, (int)height);
		}
		
		// Returns true whenever a renderer exists, even with a null sprite, which blanks the
		// image; callers update _currentSpriteName only on true.
		if (spriteRenderer != null) {
			spriteRenderer.sprite2D = _sprite;
			return true;
		}

		return false;
	}

	#endregion Protected Methods
}
