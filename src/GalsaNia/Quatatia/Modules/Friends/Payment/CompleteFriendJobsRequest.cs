/*
 * Buys completion of one friend's jobs. The friend's user id is fixed at construction, and a
 * confirmation popup follows price validation. The purchase then sends that id to
 * FriendsPaymentService with the base class's result and fault handlers.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class CompleteFriendJobsRequest :
        BasePaymentRequest<FriendsPaymentService, CompleteFriendJobsResponse>
    {
        public CompleteFriendJobsRequest(int friendUserId, IPrice price, FriendsPaymentService paymentService)
            : base(price, 1, paymentService)
        {
            FriendUserId = friendUserId;
        }

        /// <summary>
        /// The setter is private, so the id cannot change between confirmation and purchase.
        /// </summary>
        public int FriendUserId { get; private set; }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_complete_friend_jobs_title"),
                                    Loca.Get("purchase_complete_friend_jobs_content"),
                                    "freundschaftsstern01");

        }

        protected override void PerformPurchase()
        {
            
            Service.CompleteFriendJobs(FriendUserId, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        /// <summary>
        /// Adds nothing to the base handling of a successful purchase.
        /// </summary>
        protected override void OnPerformPurchaseSuccess(CompleteFriendJobsResponse response)
        {
            base.OnPerformPurchaseSuccess(response);
        }
    }
}
