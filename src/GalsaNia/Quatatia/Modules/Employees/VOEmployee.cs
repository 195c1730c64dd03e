/*
 * Holds the type keys for employees and the employee value object. The object wraps its price
 * fields into a cached VOPrice and converts Duration, counted in days, to seconds.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// Type keys as they appear in employee data. EmployeeViewModel maps three of them to tooltip
    /// words.
    /// </summary>
    public class EmployeeTypes
    {
        public const string TYPE_KEEPER = "care";
        public const string TYPE_DUSTMAN = "trash";
        public const string TYPE_GARDENER = "plant";
		public const string TYPE_CASHIER = "cashier";
    }

    public class VOEmployee : IEmployee
    {
        private VOPrice _price;

        public int Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public EmployeeQuality Quality { get; set; }

        public float Duration { get; set; }

        public int price_id { get; set; }

        public Currency Currency { get; set; }

        public int price { get; set; }

        public int level { get; set; }

        public int normalized { get; set; }

        /// <summary>
        /// Built on first access and cached, so later changes to the price fields are not reflected
        /// in the returned price.
        /// </summary>
        public IPrice Price
        {
            get
            {
                if (_price == null)
                {
                    _price = new VOPrice(price_id, price, Currency, level, normalized, string.Empty);
                }
                return _price;
            }
        }

        public bool IsForFree { get; set; }

        /// <summary>
        /// Days times 86400. For example, a Duration of 1.5 gives 129600 seconds.
        /// </summary>
        public float DurationSeconds
        {
            get { return Duration*60f*60f*24f; }
        }
    }
}
