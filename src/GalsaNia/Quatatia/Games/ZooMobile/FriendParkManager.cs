/*
 * Park manager for a park named by the id passed in. It loads nothing when initialised and ignores
 * resize requests; all other behaviour comes from ZooMobileParkManager.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Games.ZooMobile
{
    public class FriendParkManager : ZooMobileParkManager
    {
        private readonly int _parkId;

        public FriendParkManager(IGameEntityFactory factory,
                                 IMessageBus messageBus,
                                 ParkService parkService,
                                 IEntityManager entityManager,
                                 IUserManager userManager,
                                 IPathManager pathManager, 
                                 int parkId) 
            : 
            base(factory, messageBus, parkService, entityManager, userManager, pathManager)
        {
            _parkId = parkId;
        }


        /// <summary>
        /// Returns the id given to the constructor.
        /// </summary>
        protected override int ParkId
        {
            get { return _parkId; }
        }


        /// <summary>
        /// An empty override, so nothing is loaded at init.
        /// </summary>
        protected override void LoadParkOnInit()
        {
        }

        /// <summary>
        /// A no-op: incoming park data never changes this park's size.
        /// </summary>
        public override void ResizePark(VOPark newData)
        {
        }
    }
}
