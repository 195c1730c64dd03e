/*
 * Entity data contract that exposes a card id and an ExecutionBatch. It commits entity creation,
 * removal and updates, optionally with a placement input mode, and takes JSON data as a JToken.
 */
using GalsaNia.Quatatia.Input.Scripts;
using Galsania.Quatatia.WebServices.Batches;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Park
{
    public interface IGameEntityDataProvider
    {
        int CardId { get; }
        ExecutionBatch StandardExecutionBatch { get; }
        /// <summary>
        /// placement defaults to null, so callers may commit without a placement input mode.
        /// </summary>
        void CommitEntityCreation(IPlacementInputMode placement = null);
        void CommitEntityRemoval();
        void CommitUpdate(IPlacementInputMode placement = null);        
        void UpdateData(JToken jToken);
    }
}
