/*
 * Value object for an employee slot: lock state, the employee in it with its expiry, and a lazily
 * built price. Update copies a newer slot's state onto this one.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class VOEmployeeSlot : IEmployeeSlot
    {
        private VOPrice _price;

        public int Id { get; set; }

        public bool Locked { get; set; }

        /// <summary>
        /// [JsonProperty] maps these properties to the snake_case JSON names.
        /// </summary>
        [JsonProperty("employee_delta_expires")]
        public DeltaTime EmployeeDeltaExpires { get; set; }

        public IEmployee Employee { get; set; }

        /// <summary>
        /// Nullable, so a slot without an employee can carry no id.
        /// </summary>
        [JsonProperty("employee_id")]
        public int? EmployeeId { get; set; }

        public int price_id { get; set; }

        public Currency Currency { get; set; }

        public int price { get; set; }

        public int level { get; set; }

        public int normalized { get; set; }

        /// <summary>
        /// Cached on first access, like VOEmployee.Price; Update does not touch the price fields,
        /// so the cache stays valid.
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

        /// <summary>
        /// Copies only the changing state. Id and the price fields keep their current values.
        /// </summary>
        public void Update(IEmployeeSlot data)
        {
            Locked = data.Locked;
            EmployeeId = data.EmployeeId;
            Employee = data.Employee;
            EmployeeDeltaExpires = data.EmployeeDeltaExpires;
        }
    }
}
