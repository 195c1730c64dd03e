/*
 * Sends friend-job purchases to the remote "Payment" service. Unlike FriendsService, each method
 * builds a fresh call object and hands its callbacks straight to Call. Every response therefore
 * reaches only the callbacks of the request that made it.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class FriendsPaymentService : BaseService
    {
        public FriendsPaymentService(IRemoteServices remoting): base(remoting, "Payment") 
        {
        }

        /// <summary>
        /// Option identifiers for the two friend-job purchases.
        /// </summary>
        public const string BUY_OPTION_COMPLETE_JOBS = "complete_friend_jobs";
        public const string BUY_OPTION_COMPLETE_ALL_FRIENDS_JOBS = "complete_all_friend_jobs";

        public void CompleteFriendJobs(int userId, Action<CompleteFriendJobsResponse> resultCallback, Action<WebError> errorCallback) 
        {
            var message = new UpJsonCall<CompleteFriendJobsResponse>(this, "completeFriendJobs");
            message.Call(resultCallback, errorCallback, userId);
        }

        public void CompleteAllFriendJobs(Action<CompleteAllFriendJobsResponse> resultCallback, Action<WebError> errorCallback)
        {
            var message = new UpJsonCall<CompleteAllFriendJobsResponse>(this, "completeAllFriendJobs");
            message.Call(resultCallback, errorCallback);
        }
    }
}
