/*
 * Shows a lock overlay: while Locked it displays the minimum level and an open or closed lock icon
 * chosen by MayUnlock, and otherwise it hides its game object.
 */
namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class LockComponent : ViewModelBehavior
	{
		private int _minLevel;
		private bool _locked;

		public LockComponent()
		{
		}

		private void Refresh()
		{
			if (Locked)
			{
				LevelLabel.text = _minLevel.ToString();
				gameObject.SetActive(true);

				if(MayUnlock)
				{
					LockIcon.spriteName = "icon_lock_open";
				} 
				else 
				{
					LockIcon.spriteName = "icon_lock";
				}
				LockIcon.MakePixelPerfect ();

			} 
			else 
			{
				gameObject.SetActive (false);
			}
				
		}

		public UILabel LevelLabel;
		public UISprite LockIcon;

		public bool Locked
		{
			get { return _locked; }
			set
			{
				_locked = value;
				Refresh();
			}
		}

		/// <summary>
		/// Setting this does not refresh the display, so set it before Locked or MinLevel.
		/// </summary>
		public bool MayUnlock {
			get;
			set;
		}

		public int MinLevel
		{
			get { return _minLevel; }
			set
			{
				_minLevel = value;
				Refresh();
			}
		}
	}
}
