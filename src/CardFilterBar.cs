using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using UnityEngine;

/// <summary>
/// Represents a card list filter, with a list of different filter buttons.
/// </summary>
public class CardFilterBar : MonoBehaviour
{
    public ViewModelBehavior FilteredCardList;
    public UIPanel FilterList;

    /// <summary>
    /// Opens or closes the filter list.
    /// </summary>
    public void ToggleFilterList()
    {
        if (FilterList != null)
        {
            FilterList.gameObject.SetActive(!FilterList.gameObject.activeInHierarchy);
        }
    }

    /// <summary>
    /// Displays all cards in the selected card list.
    /// </summary>
    public void FilterAll()
    {
        // Unknown works as the filter for all cards.
        filterByCardType(CardType.Unknown);
    }

    /// <summary>
    /// Displays only cards of the animal type in the selected card list.
    /// </summary>
    public void FilterAnimals()
    {
        filterByCardType(CardType.Animal);
    }

    /// <summary>
    /// Displays only cards of the enclosure type in the selected card list.
    /// </summary>
    public void FilterEnclosures()
    {
        var t = CardType.Enclosure | CardType.Enclosure_Object | CardType.Enclosure_Building;
        filterByCardType(t);
    }

    /// <summary>
    /// Displays only cards of the building type in the selected card list.
    /// </summary>
    public void FilterBuildings()
    {
        // The numbers 2, 8 and 4 pick a category within buildings and are passed to the filter as
        // they are.
        filterByCardType(CardType.Building, 2);
    }

    /// <summary>
    /// Displays only cards of the path type in the selected card list.
    /// </summary>
    public void FilterPaths()
    {
        filterByCardType(CardType.Building, 8);
    }

    /// <summary>
    /// Displays only cards of the decoration type in the selected card list.
    /// </summary>
    public void FilterDecorations()
    {
        filterByCardType(CardType.Decoration);
    }

    /// <summary>
    /// Displays only cards of the miscellaneous type in the selected card list.
    /// </summary>
    public void FilterMisc()
    {
        filterByCardType(CardType.Building, 4);
    }

    private void filterByCardType(CardType cardType, int category = 0)
    {
        // The filter only applies when the list implements IFilteredCardList; otherwise the call
        // does nothing.
        if (FilteredCardList != null && FilteredCardList is IFilteredCardList)
        {
            (FilteredCardList as IFilteredCardList).OnFilterCards(new CardFilter(cardType, category));
        }
    }
}
