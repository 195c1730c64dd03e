/*
 * Each frame it finds a sprite (the assigned one, or else one on this object or its children), and
 * only when the sprite name has changed since the last fit does it resize the sprite. The atlas
 * size plus padding is multiplied by the scale factors, then capped first to the container's width
 * and then to its height, keeping the aspect ratio.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
/// <summary>
/// Scales a sprite so that it fits into a container widget while keeping its aspect ratio.
/// </summary>
	public class ShrinkSpriteIntoContainer : MonoBehaviour {

		public UISprite Icon;
		public UIWidget Container;

		protected string _currentSpriteName;

		public float SpriteScaleX = 3;
		public float SpriteScaleY = 3;

		void Awake()
		{
			if (Container == null)
				Debug.LogWarning("[ShrinkSprite] Please set a container for resizing!", gameObject);
			
			if (Icon == null)
				Debug.LogWarning("[ShrinkSprite] Please set an icon to resize!", gameObject);
		}

		void Update()
		{
			MakeFit();
		}

		protected virtual void MakeFit()
		{
			
			if (Icon == null)
				Icon = GetComponent<UISprite>();
			
			if (Icon == null)
				Icon = GetComponentInChildren<UISprite>();
				
			if (Icon == null) 
				return;
			
			// already fit, don't need to
			// re-check whole time
			if (_currentSpriteName == Icon.spriteName)
				return;
			
			// The name is recorded before fitting, so a sprite missing from the atlas is not
			// retried until the name changes.
			_currentSpriteName = Icon.spriteName;
			
			FitSpriteIntoContainer();
		}
		
		[ContextMenu("Execute")]
		protected virtual bool FitSpriteIntoContainer()
		{
			Icon.MakePixelPerfect();
			
			UISpriteData sprite = Icon.GetAtlasSprite();
			
			// the sprite data is null if the sprite isn't in the atlas
			if(sprite == null)
				return false;
			
			float imageWidth =  sprite.width + sprite.paddingLeft + sprite.paddingRight;
			float imageHeight = sprite.height + sprite.paddingBottom + sprite.paddingTop;
			
			CalcIconBounds(ref imageWidth, ref imageHeight);
			Icon.SetDimensions((int)imageWidth, (int)imageHeight);
			Icon.Update();
			return true;
		}

		protected void CalcIconBounds(ref float imageWidth, ref float imageHeight)
		{
			float ratio = imageWidth / imageHeight;
			
			imageWidth  = imageWidth * SpriteScaleX;
			imageHeight = imageHeight * SpriteScaleY;
			
			// E.g. a 40x20 image scaled by 3 becomes 120x60; in a 100x100 container the width is
			// capped to 100 and the height becomes 50 by the 2:1 ratio.
			if (imageWidth > Container.width) {
				imageWidth = Container.width;
				imageHeight = imageWidth / ratio;
			}

			if (imageHeight > Container.height) {
				imageHeight = Container.height;
				imageWidth = imageHeight * ratio;
			}
		}
	}
}
