/*
 * Holds per-currency balance deltas in a dictionary that is seeded for Default and Premium and
 * mapped to the balance_change and balance_premium_change JSON fields. Storage, lookup and
 * formatting mirror Balance, but there is no sufficiency check.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Utils;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public class BalanceChange : IBalanceChange
    {
        private Dictionary<Currency, int> _balances;

        public BalanceChange()
            : this(0, 0)
        {
        }

        public BalanceChange(int balanceDefault, int balancePremium)
        {
            _balances = new Dictionary<Currency, int>();
            UpdateBalanceChange(Currency.Default, balanceDefault);
            UpdateBalanceChange(Currency.Premium, balancePremium);
        }

        [JsonProperty("balance_change")]
        public int BalanceDefault
        {
            get { return GetBalanceChange(Currency.Default); }
            set { UpdateBalanceChange(Currency.Default, value); }
        }

        [JsonProperty("balance_premium_change")]
        public int BalancePremium
        {
            get { return GetBalanceChange(Currency.Premium); }
            set { UpdateBalanceChange(Currency.Premium, value); }
        }

        /// <summary>
        /// A missing currency is logged and read as a change of 0.
        /// </summary>
        public int GetBalanceChange(Currency currency)
        {
            if (_balances.Keys.Contains(currency))
            {
                return _balances[currency];
            }
            Logger.Log("[Payment:r]No balance for currency available: " + currency);
            return 0;
        }

        /// <summary>
        /// Adds the entry if it is absent and otherwise replaces the stored delta; values are never
        /// summed.
        /// </summary>
        public void UpdateBalanceChange(Currency currency, int newAmount)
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
        /// Produces one line per currency, such as "Premium: -5" followed by a newline.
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
}
