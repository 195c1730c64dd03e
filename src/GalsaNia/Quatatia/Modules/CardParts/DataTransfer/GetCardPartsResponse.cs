/*
 * Response of getCardParts: one UserHasCardData entry per card part.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.CardParts.DataTransfer
{
	public class GetCardPartsResponse : List<UserHasCardData>
	{
	}
}
