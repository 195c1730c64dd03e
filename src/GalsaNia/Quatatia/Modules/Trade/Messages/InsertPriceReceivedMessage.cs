/*
 * Bus message carrying an IPrice together with a string identifier; both are set once in the
 * constructor.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{

	public class InsertPriceReceivedMessage : MessageBase
	{
		public string Identifier{get;private set;}
		public IPrice Price{get;private set;}
		public InsertPriceReceivedMessage(object sender, string identifier, IPrice price) : base(sender)
		{
			Identifier = identifier;
			Price = price;
		}
	}
}
