/*
 * Wraps the "util" remote service for game constants and localization. Three UpJsonCall fields are
 * created in the constructor. Each public method creates a message, has its call fill it with the
 * arguments as positional params, and queues it; results arrive later through the call fields.
 */
namespace GalsaNia.Quatatia.WebServices
{
    using GalsaNia.Core.WebServices;
    using GalsaNia.Quatatia.WebServices.DataTransfer;

    public class UtilService : BaseService
    {
        #region Public Fields

        public UpJsonCall<GetGameConstantsTableResponse> getGameConstantsTable;
        public UpJsonCall<GetLocalizationResponse> getLocalization;
        public UpJsonCall<GetLocalizationTableResponse> getLocalizationPart;

        #endregion

        #region Constructors and Destructors

        public UtilService(IRemoteServices remoting) : base(remoting, "util")
        {
            this.getGameConstantsTable = new UpJsonCall<GetGameConstantsTableResponse>(this, "getGameConstantsTable");
            this.getLocalization = new UpJsonCall<GetLocalizationResponse>(this, "getLocalization");
            this.getLocalizationPart = new UpJsonCall<GetLocalizationTableResponse>(this, "getLocalizationPart");
        }

        #endregion

        #region Public Methods and Operators

        public void GetGameConstantsTable()
        {
            var message = this.RemoteServices.CreateMessage();
            this.getGameConstantsTable.PrepareMessage(message);
            this.RemoteServices.QueueMessage(this.getGameConstantsTable, message);
        }

        /// <summary>
        /// Params are sent in order hash, language; language defaults to an empty string.
        /// </summary>
        public void GetLocalization(string hash, string language = "")
        {
            var message = this.RemoteServices.CreateMessage();
            this.getLocalization.PrepareMessage(message, hash, language);
            this.RemoteServices.QueueMessage(this.getLocalization, message);
        }

        /// <summary>
        /// Params are sent in order chunkSize, nextChunk, checkSum, language, and a null checkSum
        /// is passed on as is. For example, (500, 2) sends [500, 2, null, ""].
        /// </summary>
        public void GetLocalizationPart(int chunkSize, int nextChunk, string checkSum = null, string language = "")
        {
            var message = this.RemoteServices.CreateMessage();
            this.getLocalizationPart.PrepareMessage(message, chunkSize, nextChunk, checkSum, language);
            this.RemoteServices.QueueMessage(this.getLocalizationPart, message);
        }

        #endregion
    }
}
