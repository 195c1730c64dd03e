/*
 * A price value object that implements IPrice. It is built from JSON, either by Json.NET through
 * its property names and attributes or by FromToken.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Util;

namespace GalsaNia.Quatatia.Payment {
	public class VOPrice : IPrice {

		public VOPrice()
		{ }

		public VOPrice(int id, int price, Currency currency, int minLevel, int normalized, string identifier = "")
		{
			Id = id;
			Price = price;
			Currency = currency;
			MinLevel = minLevel;
			SellPrice = normalized;
			Identifier = identifier;
		}

		public int Id { get; set; }

		public int Price { get; set; }
		
		/// <summary>
		/// The JSON key normalized fills SellPrice, which the constructor also receives under that
		/// name.
		/// </summary>
		[JsonProperty("normalized")]
		public int SellPrice {
			get;
			set;
		}

		[JsonProperty("min_level")]
		public int MinLevel { get; set; }

		public Currency Currency { get; set; }

		public string Identifier { get; set; }
		
		/// <summary>
		/// Write-only alias for Id, used by VOBuyOption.FromToken to set the id from price_id.
		/// </summary>
		public int price_id {
			set { Id = value; }
		}
		
		public static VOPrice FromToken(JToken token)
		{
			VOPrice ret = new VOPrice();
			// Each key is read only if present, so missing ones keep their defaults. Sell price
			// and identifier are not read here.
			if (token["price_id"] != null) {
				ret.Id = token["price_id"].Value<int>();
			}
			if (token["price"] != null) {
				ret.Price = token["price"].Value<int>();
			}
			if (token["min_level"] != null) {
				ret.MinLevel = token["min_level"].Value<int>();
			}
			if (token["currency"] != null) {
				ret.Currency = EnumConverter<Currency>.Convert(token["currency"].Value<string>(), true);
			}
			return ret;
		}

		#region IPrice implementation

		public IPrice Clone()
		{
			return new VOPrice(Id, Price, Currency, MinLevel, SellPrice, Identifier);
		}

		/// <summary>
		/// This method is larking api userfriendlyness right here just ignore it.
		/// </summary>
		/// <param name="price">New price.</param>
		public IPrice SetPrice(int price)
		{
			// Changes this instance in place and returns it, unlike Clone, which copies all six
			// values into a new object.
			Price = price;
			return this;
		}

		public bool IsIdProvided {
			// An id of zero or below counts as no id.
			get{ return Id > 0; }
		}

		public string GetCurrencyLocaKey()
		{
			return "currency_" + Currency.ToString().ToLower();
		}

		#endregion

	}
}
