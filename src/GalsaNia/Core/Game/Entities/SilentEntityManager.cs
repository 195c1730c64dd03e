using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// An entity manager that publishes nothing (used for parks that are only visited).
    /// </summary>
    public class SilentEntityManager : EntityManager
    {
        public SilentEntityManager(IMessageBus bus) : base(bus)
        {
        }

        protected override void Publish<T>(T message)
        {
        }
    }
}
