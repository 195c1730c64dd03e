/*
 * Holds the one rarity that FilterByCardRarityComponent narrows the parts list to.
 */
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
	public class CardRarityFilterComponent : MonoBehaviour
	{
		public CardRarity CardRarity;
	}
}
