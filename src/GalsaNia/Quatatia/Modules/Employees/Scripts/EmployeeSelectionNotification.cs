/*
 * Popup that lets the player pick an employee from rows grouped by name. ProcessData keeps the
 * rows from an earlier call and resets them, fills them with this data's employees, creates a row
 * from the prefab for each new name, destroys rows left empty, and preselects the first row.
 * Clicking a row copies that row's selected employee into SelectedEmployee and marks the row
 * selected.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    internal class EmployeeSelectionNotification : AbstractNotification<EmployeeSelectionData>, IViewModel
    {
        public GameObject Prefab;
        public UITable Table;
        private List<EmployeeViewModel> _viewModels;

        public IEmployee SelectedEmployee { get; set; }

        /// <summary>
        /// Called with a row's game object; its Binder supplies the view model, which must be an
        /// EmployeeViewModel.
        /// </summary>
        public void OnEmployeeSelected(GameObject go)
        {
            IViewModel viewModel = go.GetComponent<Binder>().GetViewModel();
            EmployeeViewModel employeeViewModel = viewModel as EmployeeViewModel;

            SelectedEmployee = employeeViewModel.SelectedEmployee;
            employeeViewModel.Selected = true;
        }

        protected override void ProcessData(EmployeeSelectionData data)
        {
            if (_viewModels == null)
            {
                _viewModels = new List<EmployeeViewModel>();
            }
            else
            {
                foreach (EmployeeViewModel each in _viewModels)
                {
                    each.Reset();
                }
            }

            // IsForFree is cleared, then set when any free card's EmployeeCardInfo names this
            // employee's id.
            foreach (IEmployee each in data.Employees)
            {
                each.IsForFree = false;
                foreach (var cardEach in data.FreeEmployees)
                {
                    if (each.Id == cardEach.GetCardInfo<EmployeeCardInfo>().EmployeeId)
                    {
                        each.IsForFree = true;
                        break;
                    }
                }

                // An employee joins the first row whose selected employee has the same name, and
                // the first employee of a new name creates a row. Example: two employees of one
                // name and one of another give two rows.
                bool added = false;
                foreach (EmployeeViewModel viewModel in _viewModels)
                {
                    if (viewModel.SelectedEmployee.Name == each.Name)
                    {
                        viewModel.AddEmployee(each);
                        added = true;
                        break;
                    }
                }

                if (!added)
                {
                    GameObject obj = NGUITools.AddChild(Table.gameObject, Prefab);
                    EmployeeViewModel viewModel = obj.GetComponent<EmployeeViewModel>();
                    viewModel.AddEmployee(each);
                    _viewModels.Add(viewModel);
                }
            }

            // Rows that the new data left without an employee are removed, so no stale employee is
            // shown or selected.
            foreach (EmployeeViewModel each in _viewModels.Where(viewModel => !viewModel.Employees.Any()).ToList())
            {
                _viewModels.Remove(each);
                NGUITools.Destroy(each.gameObject);
            }

            // Needs at least one row, so the data must hold at least one employee, and the first
            // row is always preselected. repositionNow makes the NGUI table lay the rows out again
            // after rows were added or removed.
            EmployeeViewModel firstViewModel = _viewModels[0];
            SelectedEmployee = firstViewModel.SelectedEmployee;
            firstViewModel.Selected = true;
            Table.repositionNow = true;
        }
    }
}
