/*
 * Queues the three ignore-list requests to the remote "ignore" service. Each public method gets an
 * empty message, lets the matching call object write the arguments, and queues it. Results arrive
 * on that call object's OnComplete and OnError events, which IgnoreManager subscribes to. Two
 * remote names differ from their fields: getIgnoredUsers calls "getIgnores" and ignoreByName calls
 * "createIgnoreByUsername".
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class IgnoreService : BaseService
    {
        public readonly UpJsonCall<Ignore.GetIgnoredUsersResult> getIgnoredUsers;
        public readonly UpJsonCall<Ignore.IgnoreUserByNameResult> ignoreByName;
        public readonly UpJsonCall<bool> removeIgnore;

        public IgnoreService(IRemoteServices remoting) : base(remoting, "ignore")
        {
            getIgnoredUsers = new UpJsonCall<Ignore.GetIgnoredUsersResult>(this, "getIgnores");
            ignoreByName = new UpJsonCall<Ignore.IgnoreUserByNameResult>(this, "createIgnoreByUsername");
            removeIgnore = new UpJsonCall<bool>(this, "removeIgnore");
        }

        public void IgnoreUser(string userName)
        {
            var msg = RemoteServices.CreateMessage();
            ignoreByName.PrepareMessage(msg, userName);
            RemoteServices.QueueMessage(ignoreByName, msg);
        }

        public void UnIgnoreUser(int userId)
        {
            var msg = RemoteServices.CreateMessage();
            removeIgnore.PrepareMessage(msg, userId);
            RemoteServices.QueueMessage(removeIgnore, msg);
        }

        public void GetIgnoredUsers(int count, int offset)
        {
            var msg = RemoteServices.CreateMessage();
            getIgnoredUsers.PrepareMessage(msg, count, offset);
            RemoteServices.QueueMessage(getIgnoredUsers, msg);
        }
    }
}
