/*
 * Reply to a sell call, holding the card and a success flag.
 */
namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
	public class SellCardResponse
	{
		public SellCardResponse()
		{
		}

		public VOCard Card { get; set; }
		public bool Success { get; set; }
	}
}
