/*
 * Data object for one trade slot, pairing an offer with the price to use it.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Trade
{
	public class VOTradeSlot<TTradable> 
	{
		/// <summary>
		/// Built once by Price and reused afterwards, so later changes to the price fields do not
		/// reach an already built price.
		/// </summary>
		private IPrice _price;
		
		[JsonProperty("buy_option_id")]
		public int BuyOptionId { get; set; }

		public string Identifier { get; set; }
		public string Type { get; set; }
		public VOTradeOffer<TTradable> Offer { get; set;	}
		
		/// <summary>
		/// These four setters are public and getters private so JSON can fill them while callers
		/// read them only through Price.
		/// </summary>
		public int price_id { private get; set; }
		public int price { private get; set; }
		public Currency currency { private get; set; }
		public int min_level { private get; set; }

		public IPrice Price
		{
			get
			{
				if (_price == null)
				{
					// The same price value is passed in two argument positions, so both amounts of
					// the built price are equal.
					_price = new VOPrice(price_id, price, currency, min_level, price, string.Empty);
				}

				return _price;
			}
		}
	}
}
