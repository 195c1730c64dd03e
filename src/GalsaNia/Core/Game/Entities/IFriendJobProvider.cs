/*
 * Lets a module offer the friend tasks it could currently give.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    public interface IFriendJobProvider
    {
        IEnumerable<FriendTask> GetPotentialFriendJobs();
    }
}
