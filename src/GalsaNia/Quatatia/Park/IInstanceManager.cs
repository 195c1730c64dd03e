/*
 * Tracks park instances: the own one, a friend's and the current one, all instances, an IsOwn
 * flag, the instance of a given entity, and a switching flag.
 */
using GalsaNia.Core.Game.Entities;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    public interface IInstanceManager
    {
        Instance Own { get; }
        Instance Friend { get; }

        Instance Current { get; }

        IEnumerable<Instance> Instances { get; }

        bool IsOwn { get; }

        Instance GetInstanceByGameEntity(GameEntity Owner);

        bool Switching { get; }
    }
}
