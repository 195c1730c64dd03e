/*
 * Popup shown when an employee expires. ProcessData lists each base employee that has the expired
 * one's name, marks those the user holds a card for as free, and preselects the expired employee
 * if it is listed. Selections in the view model are copied into SelectedEmployee, which
 * EmployeeManager reads when the buy button is pressed.
 */
using System;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeExpiredNotification : BackendNotification<EmployeeExpiredData>
    {
        public UILabel Title;
        public UILabel Content;
        public EmployeeViewModel EmployeeVM;

        public IEmployee SelectedEmployee { get; set; }

        public override void OnAwake()
        {
            base.OnAwake();
            EmployeeVM.OnEmployeeSelected += OnEmployeeSelected;
        }

        private void OnEmployeeSelected(object sender, EventArgs e)
        {
            SelectedEmployee = EmployeeVM.SelectedEmployee;
        }

        protected override void ProcessData(EmployeeExpiredData data)
        {
            base.ProcessData(data);

            Title.text = data.Title;
            Content.text = data.Content;
            EmployeeVM.ClearList();

            // IsForFree is cleared before the card check, so a flag from an earlier popup does not
            // carry over. It is set on the shared employee objects, and BuyEmployeeRequest reads
            // it to price the hire at zero.
            foreach (IEmployee each in data.BaseEmployees)
            {
                if (each.Name != data.Employee.Name)
                {
                    continue;
                }

                each.IsForFree = false;
                foreach (ICard cardEach in data.FreeEmployees)
                {
                    if (each.Id == cardEach.GetCardInfo<EmployeeCardInfo>().EmployeeId)
                    {
                        each.IsForFree = true;
                        break;
                    }
                }

                EmployeeVM.AddEmployee(each);
            }

            // Preselects the expired employee when its id is among the listed employees; otherwise
            // no preselection is made here.
            foreach (IEmployee each in EmployeeVM.Employees)
            {
                if (each.Id == data.Employee.Id)
                {
                    EmployeeVM.SelectEmployee(each);
                    break;
                }
            }
        }
    }
}
