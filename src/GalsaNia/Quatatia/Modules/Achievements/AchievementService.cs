/*
 * Wraps the three remote methods of the "Achievements" service. Each public method creates a
 * message, lets its call object prepare it and queues it. Replies come back through each call
 * field's OnComplete and OnError events, which AchievementManager subscribes to. Nothing here
 * waits for a reply.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Achievements.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class AchievementService : BaseService
    {
        public UpJsonCall<List<VOAchievement>> getAchievements;
        public UpJsonCall<GetUserAchievementsResponse> getUserAchievements; 
        public UpJsonCall<EvaluateUserAchievementResponse> evaluateUserAchievement; 

        public AchievementService(IRemoteServices remoting) : base(remoting, "Achievements")
        {
            getAchievements = new UpJsonCall<List<VOAchievement>>(this, "getAchievements");
            // The remote method name differs from the field name and returns progress together
            // with the achievements.
            getUserAchievements = new UpJsonCall<GetUserAchievementsResponse>(this, "getUserAchievementsAndProgress");
            evaluateUserAchievement = new UpJsonCall<EvaluateUserAchievementResponse>(this, "evaluateUserAchievement");
        }

        public void GetAchievements()
        {
            WebMessage msg = RemoteServices.CreateMessage();
            getAchievements.PrepareMessage(msg);
            RemoteServices.QueueMessage(getAchievements, msg);
        }

        public void GetUserAchievements()
        {
            WebMessage msg = RemoteServices.CreateMessage();
            getUserAchievements.PrepareMessage(msg);
            RemoteServices.QueueMessage(getUserAchievements, msg);
        }

        /// <summary>
        /// The user achievement id is passed to PrepareMessage as the call's parameter.
        /// </summary>
        public void EvaluateUserAchievement(int id)
        {
            WebMessage msg = RemoteServices.CreateMessage();
            evaluateUserAchievement.PrepareMessage(msg, id);
            RemoteServices.QueueMessage(evaluateUserAchievement, msg);    
        }
    }
}
