/*
 * Payment response for buyBooster; Data.Booster holds the booster the service returns.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
	public class BuyBoosterResponse : PaymentResponse
	{
		public BuyBoosterData Data { get; set; }
	}
	
	public class BuyBoosterData
	{
		public VOBooster Booster { get; set; }
	}
}
