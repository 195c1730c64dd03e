/*
 * Fills a popup shown when a mini task finishes, from MiniTaskFinishedNotificationData: title,
 * text, optional subtitle, a card image or an icon sprite, price displays, a grid of extra data
 * entries, and the linked achievement with its task progress. Most UI references are null-checked
 * so the prefab may leave them unset, but the achievement display and progress bar are always
 * used. Reposition schedules layout passes after one and after two end-of-frame waits, each
 * followed a frame later by widening the content to fit the buttons. Clicking the achievement
 * entry closes the popup and navigates to the achievement window.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using System.Collections;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
	public class MiniTaskFinishedNotification : AbstractNotification<MiniTaskFinishedNotificationData>
	{
		public UISprite Icon;
		public UISprite IconOverlay;
		public UISprite IconBackground;
		public CardImage Card;
		public LayoutGroup ContentContainer;
		public LayoutGroup InnerContentContainer;
		public LayoutGroup TextContainer;
		public UILabel TextLabel;
		public UILabel TitleLabel;
		public UILabel SubTitle;
		public UILabel AchievementDescriptionLabel;
		
		public PriceDisplayConfig PriceDisplayContainer;
		public PriceDisplayConfig PriceExchangeDisplayContainer;
		
		public UnityEngine.GameObject DataDisplayPrefab;
		public UIGrid DataDisplayGrid;
		
		public UIProgressBar AchievementProgress;
		
		protected MiniTaskFinishedNotificationData _data;
		
		public PopupDisplayViewModel AchievementDisplay;
		
		protected override void ProcessData(MiniTaskFinishedNotificationData data)
		{
			_data = data;
			_onClose = _data.OnClose;
			AchievementDescriptionLabel.text = Loca.Get("popup_minitask_finished_achievement_title");

			TitleLabel.text = _data.Title;
			TextLabel.text = _data.Content;
			TitleLabel.SetDirty();
			TextLabel.SetDirty();

			if(SubTitle != null && !string.IsNullOrEmpty(_data.SubTitle))
			{
				SubTitle.text = _data.SubTitle;
				SubTitle.gameObject.SetActive(true);
				SubTitle.SetDirty();
			}
			else if(SubTitle != null)
			{
				SubTitle.gameObject.SetActive(false);
			}

			// The image widgets are first reset to a known state, with icon, card and overlay
			// hidden and the background shown; the branches below switch on only what this data
			// needs.
			if (Icon != null)
			{
				Icon.gameObject.SetActive(false);
			}
		
			if(Card != null)
			{
				Card.gameObject.SetActive(false);	
			}
			
			if(IconBackground != null)
			{
				IconBackground.gameObject.SetActive(true);	
			}
			
			if(IconOverlay != null)
			{
				IconOverlay.gameObject.SetActive(false);	
			}
			
			if(Icon != null || Card != null)
			{
				// With neither a card nor an icon, the data object itself is changed to the
				// "success" sprite, so the icon branch below still shows something; _data is the
				// same object and sees the change.
				if(data.Card == null && string.IsNullOrEmpty(data.Icon)) 
				{
					GalsaNia.Core.Utils.Logger.Log("[Popup] No icon or card was set! Displaying default icon!", GalsaNia.Core.Utils.LogLevel.INFO);
					data.Icon = "success";
				}
			}

			if(Card != null && data.Card != null)
			{
				Card.gameObject.SetActive(true);
				Card.Card = data.Card;
				
				// The background is hidden when the card is an animal, or when its CardPartInfo
				// redeems into an animal card.
				bool isAnimal = data.Card.type == Modules.Cards.CardType.Animal;
				bool iconInfoIsAnimal = data.Card.HasCardInfo<Quatatia.CardParts.CardPartInfo>() && data.Card.GetCardInfo<Quatatia.CardParts.CardPartInfo>().RedeemCard.type == Modules.Cards.CardType.Animal;
				
				if(IconBackground != null)
				{
					if(isAnimal || iconInfoIsAnimal)
					{
						IconBackground.gameObject.SetActive(false);	
					}
				}
			}
			else if (Icon != null && !string.IsNullOrEmpty(data.Icon))
			{
				ShrinkSpriteIntoContainer shrinker = Icon.GetComponent <ShrinkSpriteIntoContainer>();
				if(shrinker != null)
				{
					// The shrinker runs only without a fixed height; with one, height is fixed and
					// width follows the aspect, e.g. height 100 and aspect 1.5 give width 150.
					shrinker.enabled = _data.FixedImageHeight == 0;
				}
				
				Icon.gameObject.SetActive(true);
				Icon.spriteName = _data.Icon;
				
				if(_data.FixedImageHeight != 0)
				{
					Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
					Icon.aspectRatio = _data.FixedImageAspect;
					Icon.height = _data.FixedImageHeight;
				}
				else
				{
					Icon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				}
				
				GalsaNia.Core.Utils.Logger.Log("Trying to display Icon: " + _data.Icon, GalsaNia.Core.Utils.LogLevel.DEBUG);
				
				if(IconOverlay != null && !string.IsNullOrEmpty(_data.IconOverlay))
				{
					IconOverlay.gameObject.SetActive(true);
					IconOverlay.spriteName = _data.IconOverlay;
				}
			}
			
			// At most one price display gets a price: the exchange display when both prices exist,
			// the plain one when only Price exists; with no Price both are cleared.
			if(PriceExchangeDisplayContainer != null && _data.Price != null && _data.ExchangePrice != null)
			{
				PriceExchangeDisplayContainer.Price = _data.Price;
				PriceExchangeDisplayContainer.Price_2 = _data.ExchangePrice;
			}
			else if(PriceExchangeDisplayContainer != null)
			{
				PriceExchangeDisplayContainer.Price = null;
			}
			
			if(PriceDisplayContainer != null && _data.Price != null && _data.ExchangePrice == null)
			{
				PriceDisplayContainer.Price = _data.Price;
			}
			else if(PriceDisplayContainer != null)
			{
				PriceDisplayContainer.Price = null;
			}

			// A null list becomes empty so the entry loop below needs no check.
			if(_data.AdditionalData == null)
			{
				_data.AdditionalData = new List<PopupDisplayData>();
			}
			
			// Earlier data entries are destroyed, but the price display is kept if it sits in the
			// grid.
			if(DataDisplayGrid != null)
			foreach(UnityEngine.Transform child in DataDisplayGrid.GetChildList())
			{
				if(PriceDisplayContainer == null || child.gameObject != PriceDisplayContainer.gameObject)
				{
					UnityEngine.Object.Destroy(child.gameObject);	
				}
			}
			
			if(DataDisplayGrid != null && DataDisplayPrefab != null)
			{
				// When the price display is active, the first entry gets no empty spacer child
				// before it; every other entry does. Names count up from 2, e.g. no active price
				// and two entries give "2", "3-Data", "4", "5-Data".
				bool priceDataActive = PriceDisplayContainer != null && PriceDisplayContainer.gameObject.activeInHierarchy;
				int i = 2;
				foreach(PopupDisplayData displayData in _data.AdditionalData)
				{
					if(!priceDataActive)
					{
						NGUITools.AddChild(DataDisplayGrid.gameObject).name = i +string.Empty;
						i++;
					}
					else
					{
						priceDataActive = false;
					}
					
					UnityEngine.GameObject dataDisplayObj = NGUITools.AddChild(DataDisplayGrid.gameObject, DataDisplayPrefab);
					dataDisplayObj.name = i + "-Data";
					i++;
					
					PopupDisplayViewModel dataDisplay = dataDisplayObj.GetComponent <PopupDisplayViewModel>();
					
					dataDisplay.Data = displayData;
				}
				
				DataDisplayGrid.repositionNow = true;
			}
			
			AchievementDisplay.Data = data.AchievementData;
			// The progress bar reads the achievement's task ProgressPercent, so the achievement
			// data's ValueObject must be an IUserAchievement.
			AchievementProgress.value = (data.AchievementData.ValueObject as IUserAchievement).Task.ProgressPercent;
		}
		
		protected override void Reposition()
		{
			base.Reposition();
			
			// Layout runs after one and again after two end-of-frame waits, so a group whose size
			// changed in the first pass is laid out again in the second.
			StartCoroutine(RepositionLayoutGroups(1));
			StartCoroutine(RepositionLayoutGroups(2));
		}
		
		private IEnumerator RepositionLayoutGroups(int waitTimes)
		{
			int i = 0;
			while(i < waitTimes)
			{
				yield return new UnityEngine.WaitForEndOfFrame();
				i++;
			}
			
			if(InnerContentContainer != null)
			{
				InnerContentContainer.repositionNow = true;
			}
			
			if(ContentContainer != null)
			{
				ContentContainer.repositionNow = true;	
			}
			
			if(TextContainer != null)
			{
				TextContainer.repositionNow = true;
			}
			
			if(ButtonContainer != null)
			{
				ButtonContainer.repositionNow = true;		
			}
			
			// Each pass waits one more end-of-frame before checking widths, giving the flagged
			// groups a frame to lay out.
			StartCoroutine(ResizeBackgroundIfNeeded(1));
		}
		
		private IEnumerator ResizeBackgroundIfNeeded(int waitTimes)
		{
			int i = 0;
			while(i < waitTimes)
			{
				yield return new UnityEngine.WaitForEndOfFrame();
				i++;
			}
		
			UIWidget buttons = ButtonContainer.GetComponent <UIWidget>();
			
			if(ContentContainer != null)
			{
				UIWidget content = ContentContainer.GetComponent <UIWidget>();
				// Content only grows to the buttons' width and never shrinks, e.g. buttons 400
				// wide and content 320 wide make content 400.
				if(buttons.width > content.width)
				{
					content.width = buttons.width;
					GalsaNia.Core.Utils.Logger.Log("[Popup] Resizing width to fit buttons. Width: " + buttons.width, GalsaNia.Core.Utils.LogLevel.DEBUG);
				}
			}
		}
		
		public void OnPopupDataClicked(UnityEngine.GameObject go)
		{
			// Clicks are ignored while the component is disabled.
			if(enabled)
			{
				// Only an achievement entry navigates: the current popup is closed first, then a
				// Navigate message opens the achievement window with an action carrying that
				// achievement.
				if(AchievementDisplay.Data.ValueType == PopupDisplayData.ValueTypes.Achievement)
				{
					ServiceLocator.Instance.GetService <IMessageBus>().Publish <CloseCurrentPopupMessage>(new CloseCurrentPopupMessage(this));
					AchievementWindowAction action = new AchievementWindowAction()
					{
						Achievement = (IUserAchievement)AchievementDisplay.Data.ValueObject
					};
					
					Navigate message = new Navigate(this,typeof(Quatatia.Modules.Achievements.Scripts.AchievementWindow),NavigateAction.Show, WindowMode.RessourcesUsable, action, true);
					ServiceLocator.Instance.GetService <IMessageBus>().Publish<Navigate> (message);
				}
			}
			
		}
	}
}
