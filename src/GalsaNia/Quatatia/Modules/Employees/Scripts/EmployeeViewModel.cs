/*
 * Shows one employee at a time from a list of candidates and lets the player step through them
 * with previous and next buttons. AddEmployee builds the list, keeps it sorted by duration and
 * selects its first entry. SelectEmployee is the one place that fills the labels, image,
 * background, price or free marker and tooltip, sets the buttons' enabled state and raises
 * OnEmployeeSelected. The click handlers move the selection by one index and fire the attached
 * BubblingAction. The list and the current selection are the state all of these share.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeViewModel : ViewModelBehavior
    {
        public UILabel Name;
        public UILabel Duration;
        public UILabel ForFree;
        public UIButton ButtonNext;
        public UIButton ButtonPrev;
        public CurrencyLabel CurrencyLabel;
        public EmployeeImage Image;
        public UISprite Back;
        public UIToggle SelectedToggle; 

        public ToolTips.ToolTip ToolTip;

        /// <summary>
        /// Stays null until the first AddEmployee or Reset, and is set back to null by ClearList.
        /// </summary>
        private List<IEmployee> _employees;
        private IEmployee _selectedEmployee;

        public EmployeeViewModel()
        {
        }

        /// <summary>
        /// Private backing event for OnEmployeeSelected. SelectEmployee raises it only when it has
        /// subscribers, and only after the view is updated.
        /// </summary>
        private event EventHandler OnEmployeeSelectedInvoker; 
        
        public event EventHandler OnEmployeeSelected
        {
            add { OnEmployeeSelectedInvoker += value; }
            remove { OnEmployeeSelectedInvoker -= value; }
        } 

        public IEnumerable<IEmployee> Employees
        {
            get { return _employees; }
        }

        public IEmployee SelectedEmployee
        {
            get { return _selectedEmployee; }
        }

        /// <summary>
        /// Drops both the list and the selection. The next AddEmployee creates a fresh list.
        /// </summary>
        public void ClearList()
        {
            _employees = null;
            _selectedEmployee = null;
        }

        public void AddEmployee( IEmployee employee )
        {
            if( _employees == null )
                _employees = new List<IEmployee>();

            _employees.Add( employee );
            // Sorting after every add keeps the list ordered by DurationSeconds, shortest first.
            // The selection is then reset to index 0, so adding a 3-day employee to a list holding
            // a 1-day one still selects the 1-day one.
            _employees.Sort( SortByDuration );
            if( _employees.Count > 0 )
                SelectEmployee( _employees[0] );

            // With one employee the arrow buttons are hidden. With two or more they are shown and
            // enabled by position.
            if( _employees.Count > 1 )
                EnableEmployeeSelection();
            else
                DisableEmployeeSelection();
        }

        /// <summary>
        /// Replaces the list with an empty one but, unlike ClearList, leaves _selectedEmployee
        /// unchanged.
        /// </summary>
        public void Reset()
        {
            _employees = new List<IEmployee>();
        }

        public void SelectEmployee( IEmployee employee )
        {
            _selectedEmployee = employee;
            Name.text = Loca.Get( "employee_" + employee.Name );
			
			// Duration is passed as the "days" placeholder value, so it is shown as a day count.
			Duration.text = Loca.Get("employee_duration_days", new[] { "days", employee.Duration + "" });

            Image.Employee = employee;
            // The background sprite comes from the type, e.g. type "trash" gives "panel_trash".
            // The widget is then resized to the sprite's native size.
            Back.spriteName = "panel_" + employee.Type;
            Back.MakePixelPerfect();

            // Free employees show the free label in place of the price; the two widgets are never
            // active together.
            if( _selectedEmployee.IsForFree )
            {
                ForFree.gameObject.SetActive( true );
                CurrencyLabel.gameObject.SetActive( false );
                ForFree.text = Loca.Get( "employee_selection_for_free" );
            }
            else
            {
                ForFree.gameObject.SetActive( false );
                CurrencyLabel.gameObject.SetActive ( true );
                CurrencyLabel.Price = _selectedEmployee.Price;
            }
		
			// Builds the tooltip key suffix. For example, "care_normal" becomes "care" and then
			// "keeper", while "trash_expert" becomes "dustman_expert".
			string tooltip = employee.Name.Replace( "_normal", string.Empty ).Replace(EmployeeTypes.TYPE_DUSTMAN, "dustman").
            Replace(EmployeeTypes.TYPE_GARDENER, "gardener").Replace(EmployeeTypes.TYPE_KEEPER, "keeper");

            // Moves the expert marker to the front, so "dustman_expert" becomes "expert_dustman"
            // and the key ends in "slot_expert_dustman".
            if (tooltip.Contains("_expert"))
            {
                tooltip = tooltip.Replace("_expert", string.Empty);
                tooltip = "expert_" + tooltip;
            }
			
            ToolTip.Text = Loca.Get( "tt_employee_selection_slot_" + tooltip);

			// The employee is expected to be in _employees. At index 0 Prev is disabled and at the
			// last index Next is disabled, which keeps the click handlers' index±1 lookups inside
			// the list.
			ButtonPrev.isEnabled = (_employees.IndexOf(_selectedEmployee) > 0);
            ButtonNext.isEnabled = (_employees.IndexOf(_selectedEmployee) < (_employees.Count-1));
			
			if(OnEmployeeSelectedInvoker != null)
				OnEmployeeSelectedInvoker(this, EventArgs.Empty);
        }

		public void OnNextClicked()
        {
            // Valid only while a next employee exists, which is when SelectEmployee leaves
            // ButtonNext enabled.
            var index = _employees.IndexOf(_selectedEmployee);
			SelectEmployee( _employees[index+1]);

            // A BubblingAction component must sit on the same GameObject. It fires after the new
            // selection is shown.
            GetComponent<BubblingAction>().TriggerAction();
		}
		
        public void OnPrevClicked()
        {
            // Mirrors OnNextClicked. Index-1 stays valid because ButtonPrev is disabled at index
            // 0.
            var index = _employees.IndexOf(_selectedEmployee);
			SelectEmployee(_employees[index-1]);

            GetComponent<BubblingAction>().TriggerAction();
        }

        /// <summary>
        /// Ascending comparison on the seconds value, used by List.Sort in AddEmployee.
        /// </summary>
        private int SortByDuration(IEmployee a, IEmployee b)
        {
            return a.DurationSeconds.CompareTo(b.DurationSeconds);
        }

        private void EnableEmployeeSelection()
        {
            ButtonNext.gameObject.SetActive( true );
            ButtonPrev.gameObject.SetActive( true );
            // Same enabled rules as in SelectEmployee, applied again because the buttons have just
            // been activated.
            ButtonPrev.isEnabled = (_employees.IndexOf(_selectedEmployee) > 0);
            ButtonNext.isEnabled = (_employees.IndexOf(_selectedEmployee) < (_employees.Count - 1));
        }

        private void DisableEmployeeSelection()
        {
            ButtonNext.gameObject.SetActive( false );
            ButtonPrev.gameObject.SetActive( false );
        }

        /// <summary>
        /// Write-only; it just forwards to the toggle.
        /// </summary>
        public bool Selected
        {
            set { SelectedToggle.value = value; }
        }
    }
}
