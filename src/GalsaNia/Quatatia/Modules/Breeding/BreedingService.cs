/*
 * Wraps the two calls of the Breeding web service. Each public method creates a message, lets the
 * matching call object fill it, and queues it on the remote services; results arrive later through
 * the call objects' OnComplete and OnError events, which BreedingManager subscribes to.
 */
namespace GalsaNia.Quatatia.Modules.Breeding
{
    using System.Collections.Generic;

    using GalsaNia.Core.WebServices;
    using GalsaNia.Core.WebServices.RemoteServices;
    using GalsaNia.Quatatia.Modules.Breeding.DataTransfer;
    using GalsaNia.Quatatia.WebServices;

    using Newtonsoft.Json.Linq;

    public class BreedingService : BaseService
    {
        // sends request
        public UpJsonCall<List<JToken>> getBreedingSlots = null;
        public UpJsonCall<AssumeBreedingFinishedResponse> assumeBreedingFinished = null;

        public BreedingService(IRemoteServices remoting)
            : base(remoting, "Breeding")
        {
            // set web service handlers
            getBreedingSlots = new UpJsonCall<List<JToken>>(this, "getBreedingSlots");
            // Both call objects are created in the constructor, so subscribers can attach to their
            // events right after construction.
            assumeBreedingFinished = new UpJsonCall<AssumeBreedingFinishedResponse>(this, "assumeBreedingFinished");
        }

        /// <summary>
        /// Simple webservice request get breeding slots
        /// </summary>
        public void GetBreedingSlots()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getBreedingSlots.PrepareMessage(message);

            // The message is only queued here; the slot list arrives later through
            // getBreedingSlots' events.
            RemoteServices.QueueMessage(getBreedingSlots, message);
        }

        /// <summary>
        /// Simple webservice request assume breeding finished
        /// </summary>
        public void AssumeBreedingFinished(int breedingId)
        {
            WebMessage message = RemoteServices.CreateMessage();
            // The breeding id is the only argument given to the message.
            assumeBreedingFinished.PrepareMessage(message, breedingId);

            RemoteServices.QueueMessage(assumeBreedingFinished, message);
        }
    }
}
