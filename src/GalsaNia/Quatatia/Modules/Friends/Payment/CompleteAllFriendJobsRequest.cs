/*
 * Buys completion of every friend's jobs. After the price is validated, it shows a confirmation
 * popup naming the friend count. The purchase then calls FriendsPaymentService with the base
 * class's result and fault handlers.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class CompleteAllFriendJobsRequest :
        BasePaymentRequest<FriendsPaymentService, CompleteAllFriendJobsResponse>
    {
        int _friendCount;

        public CompleteAllFriendJobsRequest(int friendCount, IPrice price, FriendsPaymentService paymentService)
            : base(price, 1, paymentService)
        {
            _friendCount = friendCount;
        }

        protected override void OnValidatePriceSuccess()
        {
            // The count is turned into text for the "count" argument, e.g. 5 becomes "5".
            ShowConfirmationPopup(Loca.Get("purchase_complete_all_friend_jobs_title"),
                                  Loca.Get("purchase_complete_all_friend_jobs_content", "count", _friendCount + string.Empty),
                                  "halfstar");

        }

        protected override void PerformPurchase()
        {
            Service.CompleteAllFriendJobs(OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }
}
