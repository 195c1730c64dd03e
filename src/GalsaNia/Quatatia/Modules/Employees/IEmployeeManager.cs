/*
 * Gives the employee slots and the employees that can be hired into them.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
    using System.Collections.Generic;

    public interface IEmployeeManager
    {
        IEnumerable<IEmployeeSlot> GetEmployeeSlots();

        IEnumerable<IEmployee> GetEmployees();
    }
}
