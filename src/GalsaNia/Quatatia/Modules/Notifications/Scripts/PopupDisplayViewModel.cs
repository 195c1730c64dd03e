/*
 * Displays one PopupDisplayData row. Assigning Data leaves only the icon matching its ValueType
 * visible, copies the value and description texts, and asks the enclosing layout group to
 * reposition.
 */
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Notifications.Scripts {
	public class PopupDisplayViewModel : ViewModelBehavior {

		public UISprite MoneyIcon;
		public UISprite PremiumIcon;
		public UISprite XpIcon;
		public UISprite BreedingIcon;
		public UISprite AchievementIcon;

		public UILabel Value;
		public UILabel Description;

		public GalsaNia.Scripts.Layout.LayoutGroup LayoutGroup;

		private PopupDisplayData _data;

		public PopupDisplayViewModel () : base(){
			
		}

		public PopupDisplayData Data{
			get { 
				return _data;
			}

			set{
				_data = value;
				Refresh ();
			}
		}

		private void Refresh(){
			// Icons are switched only when data and the four checked icon references exist.
			if (MoneyIcon != null && PremiumIcon != null && XpIcon != null && BreedingIcon != null && _data != null) {
				// All icons are hidden first, so at most one stays visible, and none for a
				// ValueType outside the switch.
				MoneyIcon.gameObject.SetActive (false);
				PremiumIcon.gameObject.SetActive (false);
				XpIcon.gameObject.SetActive (false);
				BreedingIcon.gameObject.SetActive (false);
				AchievementIcon.gameObject.SetActive (false);

				switch (_data.ValueType) {
				case PopupDisplayData.ValueTypes.Money:
					MoneyIcon.gameObject.SetActive (true);
					break;
				case PopupDisplayData.ValueTypes.Premium:
					PremiumIcon.gameObject.SetActive (true);
					break;
				case PopupDisplayData.ValueTypes.Xp:
					XpIcon.gameObject.SetActive (true);
					break;
				case PopupDisplayData.ValueTypes.BreedingChance:
					BreedingIcon.gameObject.SetActive (true);
					break;
				case PopupDisplayData.ValueTypes.Achievement:
					AchievementIcon.gameObject.SetActive (true);
					break;
				}
			}

			if (Value != null) {
				Value.text = _data.Value;
			}

			if (Description != null) {
				Description.text = _data.Description;
			}

			if (LayoutGroup != null) {
				// Repositioning after the texts change lets the layout use the new label sizes.
				LayoutGroup.repositionNow = true;
			}
		}
	}
}
