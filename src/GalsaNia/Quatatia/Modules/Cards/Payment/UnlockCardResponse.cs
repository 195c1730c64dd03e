/*
 * Payment reply to an unlock call, whose Data wraps a VOCard in an UnlockCardData object.
 */
namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
	public class UnlockCardData 
	{
		public UnlockCardData()
		{
		}

		public VOCard Card { get; set;}
	}

	public class UnlockCardResponse : GalsaNia.Quatatia.Payment.PaymentResponse
	{	
		public UnlockCardResponse()
		{
		}

		public UnlockCardData Data { get; set; }
	}
}
