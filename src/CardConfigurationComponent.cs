using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using UnityEngine;

/// <summary>
/// This is a helper for filtering and swiping information about cards. For it to work correctly at current,
/// the cardType values need to be set in the Unity inspector properties.
/// </summary>
public class CardConfigurationComponent : MonoBehaviour
{
    public CardType[] CardTypes;
    public CardAnimalsEnclosuresCategory[] AnimalsEncCategories;
    public CardDecorationsCategory[] DecorationsCategories;
    public CardFacilitiesCategory[] FacilitiesCategories;

    private void Awake()
    {
        Filter = BuildFilter();
    }

    /// <summary>
    /// Builds a ICardFilter based on the cards and categories specified in the Unity inspector.
    /// </summary>
    /// <returns>ICardFilter</returns>
    private ICardFilter BuildFilter()
    {
        // Every selected type adds its group's categories to one bit mask, so several types share
        // one mask.
        var cardCat = 0;
        var cardType = CardType.Unknown;
        foreach (var type in CardTypes)
        {
            switch (type)
            {
                case CardType.Animal:
                case CardType.Enclosure:
                case CardType.Enclosure_Object:
                case CardType.Enclosure_Building:
                case CardType.Baby:
                    foreach (var cat in AnimalsEncCategories)
                    {
                        var val = (int)cat;
                        cardCat |= val;
                    }

                    break;
                case CardType.Decoration:
                    foreach (var cat in DecorationsCategories)
                    {
                        var val = (int)cat;
                        cardCat |= val;
                    }

                    break;
                case CardType.Building:
                    foreach (var cat in FacilitiesCategories)
                    {
                        var val = (int)cat;
                        cardCat |= val;
                    }

                    break;
                default:
                    break;
            }

            // Types are combined with OR, so CardType acts as a set of flags.
            cardType |= type;
        }

        return new CardFilter(cardType, cardCat);
    }

    /// <summary>
    /// Used to get and set the card filter.
    /// </summary>
    public ICardFilter Filter{ get; set; }

    /// <summary>
    /// Used to get and set the card category.
    /// </summary>
    public int CardCategory{ get; set; }
}
