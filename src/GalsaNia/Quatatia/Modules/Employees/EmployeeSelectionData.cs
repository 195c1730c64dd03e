/*
 * Data for the employee selection popup: title, content, priority, the employees to list, and the
 * cards that make a hire free. ShowWhenWindowOpen always returns true.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeSelectionData : INotificationData
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }

        public IEnumerable<IEmployee> Employees { get; set; }
        public IEnumerable<ICard> FreeEmployees { get; set; }

        public bool ShowWhenWindowOpen
        {
            get { return true; }
        }
    }
}
