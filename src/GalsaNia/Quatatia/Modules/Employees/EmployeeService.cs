/*
 * Wraps the employees remote service. GetEmployees and GetEmployeeSlots each create a message, let
 * the matching call prepare it, and queue it. Results arrive through the OnComplete events of the
 * public call objects, which listeners must subscribe to before requesting, as EmployeeManager
 * does.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees {
    public class EmployeeService : BaseService {
        public UpJsonCall<List<VOEmployee>> getEmployees;
        public UpJsonCall<List<VOEmployeeSlot>> getEmployeeSlots;

        public EmployeeService(IRemoteServices remoting) : base(remoting, "employees") {
            getEmployees = new UpJsonCall<List<VOEmployee>>(this, "getEmployees");
            getEmployeeSlots = new UpJsonCall<List<VOEmployeeSlot>>(this, "getEmployeeSlots");
        }

        public void GetEmployees() {
            var msg = RemoteServices.CreateMessage();
            getEmployees.PrepareMessage(msg);
            RemoteServices.QueueMessage(getEmployees, msg);
        }

        public void GetEmployeeSlots() {
            var msg = RemoteServices.CreateMessage();
            getEmployeeSlots.PrepareMessage(msg);
            RemoteServices.QueueMessage(getEmployeeSlots, msg);
        }
    }
}
