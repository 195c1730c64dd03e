/*
 * A price that also carries a buy option id, read from JSON.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Util;

namespace GalsaNia.Quatatia.Payment {
	public class VOBuyOption : VOPrice {

		public int buy_option_id;

		public VOBuyOption() : base()
		{}

		public VOBuyOption(int id, int price, Currency currency, int minLevel, int normalized, string identifier)
			: base(id, price, currency, minLevel, normalized, identifier)
		{}

		/// <summary>
		/// Hides VOPrice.FromToken, so it must be called through VOBuyOption. Unlike the base, it
		/// also reads the identifier and buy_option_id, and it sets Id through price_id.
		/// </summary>
		public new static VOBuyOption FromToken(JToken token)
		{
			VOBuyOption ret = new VOBuyOption();
			ret.price_id = token.Value<int>("price_id");
			ret.Price = token.Value<int>("price");
			ret.MinLevel = token.Value<int>("min_level");
			ret.Currency = EnumConverter<Currency>.Convert(token.Value<string>("currency"), true);
			ret.buy_option_id = token.Value<int>("buy_option_id");
			ret.Identifier = token.Value<string>("identifier");
			return ret;
		}
	}
}
