using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    /// <summary>
    /// This component shows the currently selected filter button regardless of the opened state of the filter list.
    /// </summary>
    public class CardFilterList : MonoBehaviour
    {
        /// <summary>
        /// An array of all the different filter toggles available
        /// </summary>
        public UIToggle[] FilterOptions;

        /// <summary>
        /// Gets the currently selected filter button.
        /// </summary>
        /// <returns>string</returns>
        public string GetCurrentSprite()
        {
            foreach (var filterToggle in FilterOptions)
            {
                if (filterToggle.value)
                {
                    // Only a sprite whose name contains "icon" is used, and inactive children are
                    // searched too.
                    var uiSprite = filterToggle.GetComponentsInChildren<UISprite>(true).ToList().FirstOrDefault(x => x.spriteName.Contains("icon"));

                    if (uiSprite != null)
                    {
                        return uiSprite.spriteName;
                    }
                }
            }

            // An empty string means no toggle is on or the active one has no icon sprite.
            return string.Empty;
        }

        /// <summary>
        /// This method is used to sync the selected filter button and the card list as the user changes card lists.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>bool</returns>
        public bool ActivateFilterButton(ICardFilter filter)
        {
            // An inactive list is left untouched and reports false.
            if (!gameObject.activeSelf)
            {
                return false;
            }

            foreach (var filterToggle in FilterOptions)
            {
                var cardType = filterToggle.GetComponent<CardConfigurationComponent>().CardTypes;
                foreach (var type in cardType)
                {
                    // Only exact matches count, so a filter that combines several types matches no
                    // single entry. Every toggle with an exact match is set on.
                    if (type == filter.CardType)
                    {
                        filterToggle.value = true;
                    }
                }
            }

            return true;
        }
    }
}
