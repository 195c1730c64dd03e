/*
 * Stores an amount per currency in a dictionary that is exposed through JSON-mapped properties,
 * and BalanceConverter plugs the type into Newtonsoft deserialization. Both constructors seed
 * Default and Premium, and the two JSON properties read and write through that same dictionary.
 * BalanceConverter creates an empty Balance for the base converter to populate and turns a JSON
 * array into null.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Payment
{
    public class Balance : IBalance
    {
        private Dictionary<Currency, int> _balances;

        public Balance()
            : this(0, 0)
        {
        }

        public Balance(int balanceDefault, int balancePremium)
        {
            _balances = new Dictionary<Currency, int>();
            UpdateBalance(Currency.Default, balanceDefault);
            UpdateBalance(Currency.Premium, balancePremium);
        }

        [JsonProperty("balance")]
        public int BalanceDefault
        {
            get { return GetBalance(Currency.Default); }
            set { UpdateBalance(Currency.Default, value); }
        }

        [JsonProperty("balance_premium")]
        public int BalancePremium
        {
            get { return GetBalance(Currency.Premium); }
            set { UpdateBalance(Currency.Premium, value); }
        }

        /// <summary>
        /// A currency with no entry is logged and reported as 0 rather than throwing.
        /// </summary>
        public int GetBalance(Currency currency)
        {
            if (_balances.Keys.Contains(currency))
            {
                return _balances[currency];
            }
            Logger.Log("[Payment:r]No balance for currency available: " + currency);
            return 0;
        }

        /// <summary>
        /// Equal amounts count as sufficient, so a balance of 100 covers a price of 100.
        /// </summary>
        public bool IsSufficient(Currency currency, int amount)
        {
            var balance = GetBalance(currency);
            return balance >= amount;
        }

        public bool IsSufficient(IPrice price)
        {
            return IsSufficient(price.Currency, price.Price);
        }

        /// <summary>
        /// Adds or overwrites, so the dictionary holds one entry per currency.
        /// </summary>
        public void UpdateBalance(Currency currency, int newAmount)
        {
            if (!_balances.Keys.Contains(currency))
            {
                _balances.Add(currency, newAmount);
            }
            else
            {
                _balances[currency] = newAmount;
            }
        }

        /// <summary>
        /// Produces one "currency: amount" line per entry, each ending with a newline.
        /// </summary>
        public override string ToString()
        {
            var result = string.Empty;
            foreach (var currency in _balances.Keys)
            {
                result += currency + ": " + _balances[currency] + "\n";
            }
            return result;
        }
    }
    public class BalanceConverter : JsonCreationConverter<Balance>
    {
        protected override Balance Create(System.Type objectType, JObject jObject)
        {
            return new Balance();
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            //Check if reader is an array => if so - backend sends us an array instead of an object
            //Solution: We just return null - cause its currently only used for Premium-Balance
            if (reader.TokenType == JsonToken.StartArray)
            {
                // Advances one token past the array start and returns null instead of a Balance.
                reader.Read();
                return null;
            }

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
