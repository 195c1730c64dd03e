using GalsaNia.Core.Game.Entities;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace Galsania.Quatatia.WebServices.Batches
{
    /// <summary>
    /// Whatever a batch action belongs to: gives the entity the action is about and hears the result.
    /// </summary>
    public interface IExecutionBatchTarget
    {
        GameEntity GetEntity();

        void ActionDone(ExecutionBatchResult result);
    }
}
