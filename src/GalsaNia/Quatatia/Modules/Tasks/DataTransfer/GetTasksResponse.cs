/*
 * Deriving from List lets a JSON array deserialize straight into VOMiniTask items.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tasks.DataTransfer
{
    public class GetTasksResponse : List<VOMiniTask>
    {
        public GetTasksResponse(){}
    }
}
