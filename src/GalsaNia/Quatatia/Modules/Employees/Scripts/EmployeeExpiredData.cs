/*
 * Data for the expired-employee popup: the expired employee, its slot, all base employees, and the
 * employee cards the user holds. EmployeeManager's notification handler fills it in.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeExpiredData : BackendNotificationData
    {
        public IEmployee Employee;
        public IEmployeeSlot EmployeeSlot;
        public IEnumerable<IEmployee> BaseEmployees;
        public IEnumerable<ICard> FreeEmployees;
    }
}
