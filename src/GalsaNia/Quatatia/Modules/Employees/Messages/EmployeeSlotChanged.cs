/*
 * Published after a purchase updates a slot, and carries that slot to subscribers.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Messages {
    public class EmployeeSlotChanged : MessageBase {
		public EmployeeSlotChanged(object sender, IEmployeeSlot changedSlot) : base(sender) {
			ChangedSlot = changedSlot;
		}

		public IEmployeeSlot ChangedSlot { get; set; }
	}
}
