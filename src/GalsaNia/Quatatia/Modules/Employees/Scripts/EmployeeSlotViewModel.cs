/*
 * Shows one employee slot in one of four states: empty when no slot is set, occupied when the slot
 * has an employee, locked when it must still be bought, and unlocked otherwise. Assigning Slot
 * redraws at once, turns on exactly one state object, and fills that state's image, labels, price
 * or tooltip.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeSlotViewModel : ViewModelBehavior
    {
		public GameObject EmptyState;
		public GameObject UnlockedState;
		public GameObject OccupiedState;
		public GameObject LockedState;
        public UILabel EmployeeName;
        public UILabel EmployeeDuration;
        public UILabel EmployeeExpires;
        public UISprite Background;
        public CurrencyLabel CurrencyLabel;
        public EmployeeImage Image;
        public ToolTip ToolTip;

        private IEmployeeSlot _slot;

        public IEmployeeSlot Slot
        {
            get { return _slot; }
            set
            {
                _slot = value;
                Refresh();
            }
        }

        /// <summary>
        /// IsOccupied and IsLocked read the slot directly, so a slot must be set before either is
        /// used.
        /// </summary>
        public bool IsOccupied
        {
            get { return _slot.Employee != null; }
        }

		public bool IsLocked {
			get { return _slot.Locked; }
		}

        private void Refresh()
        {
            if (_slot == null)
            {
				EmptyState.SetActive(true);
				OccupiedState.SetActive(false);
				UnlockedState.SetActive(false);
				LockedState.SetActive(false);
                ToolTip.Text = Loca.Get("tt_employees_window_slot_hire");
            }
            else
            {
				EmptyState.SetActive(false);
				// Employee is checked before Locked, so a slot with an employee shows as occupied
				// whatever its Locked flag says.
				if (_slot.Employee != null)
                {
					OccupiedState.SetActive(true);
					UnlockedState.SetActive(false);
					LockedState.SetActive(false);
                    Image.Employee = _slot.Employee;
                    EmployeeName.text = Loca.Get("employee_" + _slot.Employee.Name);
                    EmployeeDuration.text = Loca.Get("employee_duration_days", "days", _slot.Employee.Duration + string.Empty);
                    // The expiry date is formatted as a two-digit day and month and a four-digit
                    // year, separated by dots.
                    EmployeeExpires.text = Loca.Get("employees_window_expire_label", "expires", string.Format ("{0:dd.MM.yyyy}", _slot.EmployeeDeltaExpires.DateTime));
                }
                else if (_slot.Locked)
				{
					OccupiedState.SetActive(false);
					UnlockedState.SetActive(false);
					LockedState.SetActive(true);
                    ToolTip.Text = Loca.Get("tt_employees_window_slot_unlock");
                    // The locked state shows the slot's price, the same price
                    // BuyEmployeeSlotRequest charges to unlock it.
                    CurrencyLabel.Price = _slot.Price;
                }
                else
                {
					OccupiedState.SetActive(false);
					UnlockedState.SetActive(true);
					LockedState.SetActive(false);
                    ToolTip.Text = Loca.Get("tt_employees_window_slot_hire");
                }
            }
        }
    }
}
