using System;

namespace GalsaNia.Quatatia.Payment {
	/// <summary>
	/// Price for things you aquire directly with money
	/// </summary>
	public class SimplePrice : IPrice
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GalsaNia.Quatatia.Payment.SimplePrice"/> class.
		/// </summary>
		/// <param name="price">Price.</param>
		/// <param name="currency">Currency.</param>
		public SimplePrice(int price, Currency currency)
		{
			// MinLevel is not set by the constructor and stays 0.
			Price = price;
			Currency = currency;
		}

		/// <summary>
		/// Gets or sets the price.
		/// </summary>
		/// <value>The price.</value>
		public int Price { get; set; }

		/// <summary>
		/// Gets or sets the currency.
		/// </summary>
		/// <value>The currency.</value>
		public Currency Currency { get; set; }

		/// <summary>
		/// Gets or sets the minimum level of the player to buy the item.
		/// </summary>
		/// <value>The minimum level.</value>
		public int MinLevel { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance has a valid id.
		/// </summary>
		/// <value><c>true</c> if this instance is identifier valid; otherwise, <c>false</c>.</value>
		public bool IsIdProvided {
			// A SimplePrice never carries an id, so it cannot identify a server-side price option.
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int Id {
			// Id, SellPrice and Identifier always read as zero or empty values, and any attempt to
			// set them throws.
			get{ return 0; }
			set{ throw new System.NotImplementedException();}
		}

		/// <summary>
		/// Gets or sets the sell price.
		/// </summary>
		/// <value>The sell price.</value>
		public int SellPrice {
			get{ return 0; }
			set{ throw new System.NotImplementedException();}
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public string Identifier {
			get{ return string.Empty; }
			set{ throw new System.NotImplementedException();}
		}

		/// <summary>
		/// Gets the localization key(!) of the currency description.
		/// </summary>
		/// <returns>The currency locale key.</returns>
		public string GetCurrencyLocaKey()
		{
			// For example, Currency.Premium yields "currency_premium".
			return "currency_" + Currency.ToString().ToLower();
		}

		/// <summary>
		/// Clone price.
		/// </summary>
		public IPrice Clone()
		{
			// Clone and SetPrice are not supported on this type and always throw.
			throw new NotImplementedException();
		}

		/// <summary>
		/// This method is larking api userfriendlyness right here just ignore it.
		/// </summary>
		/// <param name="price">New price.</param>
		public IPrice SetPrice(int price)
		{
			throw new NotImplementedException();
		}
	}
}
