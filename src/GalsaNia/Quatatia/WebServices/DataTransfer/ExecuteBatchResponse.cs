/*
 * Response shape of a batch send: one result per action plus the batch's identifier.
 */
#region using

using System.Collections.Generic;
using Galsania.Quatatia.WebServices.DataTransfer;

#endregion

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class ExecuteBatchResponse
    {
        public List<ExecutionBatchResult> batch { get; set; }
        public string batch_id { get; set; }
    }
}
