/*
 * Payment response whose Data gives the stars and the XP granted; the attribute maps the JSON key
 * "granted_xp".
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class CompleteAllFriendJobsResponse : Quatatia.Payment.PaymentResponse
    {

        public CompleteAllFriendsData Data { get; set; }
    }

    public class CompleteAllFriendsData
    {
        public int Stars { get; set; }

        [JsonProperty("granted_xp")]
        public User.ReceivedXp GrantedXp { get; set; }
    }
}
