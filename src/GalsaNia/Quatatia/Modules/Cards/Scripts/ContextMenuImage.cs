/*
 * CardImage variant whose regular card image is the context-menu image, so both UseCloseup paths
 * load the same sprite.
 */
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class ContextMenuImage : CardImage
	{
		
		protected override SetAnimationFrame GetCardImageSprite (ICard card)
		{
			return CardUtils.GetContextMenuImageSprite(card);
		}
	}
}
