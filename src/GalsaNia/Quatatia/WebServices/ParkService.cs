/*
 * Wraps the "park" remote service. Each public method gets a fresh WebMessage from the shared
 * IRemoteServices, has the matching UpJsonCall fill it as a request with the method's arguments as
 * positional params, and queues it on the same remote services. The calls are created once in the
 * constructor and kept in public fields, so responses are reached through those fields. Sending
 * and answering happen later, not inside these methods.
 */
namespace GalsaNia.Quatatia.WebServices
{
    using System.Collections.Generic;

    using GalsaNia.Core.WebServices;
    using GalsaNia.Quatatia.WebServices.DataTransfer;

    public class ParkService : BaseService
    {
        #region Public Fields

        public UpJsonCall<ExecuteBatchResponse> executeBatch;
        public UpJsonCall<GetCompleteParkOfUserResponse> getCompleteParkOfUser;
        public UpJsonCall<GetGamePrototypesResponse> getGamePrototypes;
        public UpJsonCall<GetParkSimulationResponse> getParkSimulation;
        /// <summary>
        /// The field is called getParkState, but the server method it names in the constructor is
        /// getForeignParkState.
        /// </summary>
        public UpJsonCall<GetForeignParkStateResponse> getParkState;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// UpJsonCall writes this service's Name into the request's source field, so "park" travels
        /// with every request made here.
        /// </summary>
        public ParkService(IRemoteServices remoting)
            : base(remoting, "park")
        {
            this.getCompleteParkOfUser = new UpJsonCall<GetCompleteParkOfUserResponse>(this, "getCompleteParkOfUser");
            this.getGamePrototypes = new UpJsonCall<GetGamePrototypesResponse>(this, "getGamePrototypes");
            this.executeBatch = new UpJsonCall<ExecuteBatchResponse>(this, "executeBatch");
            this.getParkSimulation = new UpJsonCall<GetParkSimulationResponse>(this, "getParkSimulation");
            this.getParkState = new UpJsonCall<GetForeignParkStateResponse>(this, "getForeignParkState");
        }

        #endregion

        #region Public Methods and Operators

        public void GetCompleteParkOfUser(int userId)
        {
            WebMessage message = this.RemoteServices.CreateMessage();
            this.getCompleteParkOfUser.PrepareMessage(message, userId);
            this.RemoteServices.QueueMessage(this.getCompleteParkOfUser, message);
        }

        public void GetGamePrototypes(string checkSum = null)
        {
            checkSum = string.Empty;
            WebMessage message = this.RemoteServices.CreateMessage();
            this.getGamePrototypes.PrepareMessage(message, checkSum);
            this.RemoteServices.QueueMessage(this.getGamePrototypes, message);
        }

        public void ExecuteBatch(List<Dictionary<string, object>> batchData, string id)
        {
            WebMessage message = this.RemoteServices.CreateMessage();
            // Sent as three positional params in this order: the batch list, a constant 0, then
            // id.
            this.executeBatch.PrepareMessage(message, batchData, 0, id);
            this.RemoteServices.QueueMessage(this.executeBatch, message);
        }

        public void GetParkSimulation()
        {
            var message = this.RemoteServices.CreateMessage();
            this.getParkSimulation.PrepareMessage(message);
            this.RemoteServices.QueueMessage(this.getParkSimulation, message);
        }

        /// <summary>
        /// The single param is parkId; the response is deserialized as GetForeignParkStateResponse.
        /// </summary>
        public void GetParkState(int parkId)
        {
            var message = this.RemoteServices.CreateMessage();
            this.getParkState.PrepareMessage(message, parkId);
            this.RemoteServices.QueueMessage(this.getParkState, message);
        }

        #endregion
    }
}
