/*
 * Payment response for one friend's jobs; Data holds XP per job and the granted XP, read from the
 * JSON key "granted_xp".
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class CompleteFriendJobsData
    {
        public int XpPerJob { get; set; }

        [JsonProperty("granted_xp")]
        public User.ReceivedXp GrantedXp { get; set; }

    }

    public class CompleteFriendJobsResponse : PaymentResponse 
    {
        public CompleteFriendJobsData Data { get; set;}
    }
}
