/*
 * Park manager used for Stonies. After the base has handled a complete-park response, it gives the
 * path data and the park's cell bounds to the path manager. It then builds decoration entities
 * through the IFactoryManager service and adds them to the entity manager.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Games.ZooMobile;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Games.Stonies
{
    public class StoniesParkManager : BaseParkManager
    {
        /// <summary>
        /// The base receives its arguments in a different order from this parameter list:
        /// pathManager comes before entityManager.
        /// </summary>
        public StoniesParkManager(IGameEntityFactory factory,
                                        IMessageBus messageBus,
                                        IEntityManager entityManager,
                                        ParkService parkService,
                                        IUserManager userManager,
                                        IJobProviderRegistry jobProviderRegistry,
                                        IInfluenceMap influenceMap,
                                        ExecutionBatchManager executionBatchManager,
                                        VisitorFactory visitorFactory,
                                        WorkerFactory workerFactory,
                                        IPathManager pathManager)
            : base(factory, messageBus, parkService, pathManager, entityManager, userManager)
        {
        }

        protected override void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback = null)
        {
            // The base handling runs first; path setup and decorations follow it.
            base.HandleCompletePark(response, callback);

            // The park bounds are passed as cell_x, cell_y, cell_width and cell_height.
            _pathManager.HandleCompletePark(response.path, response.park.cell_x, response.park.cell_y, response.park.cell_width, response.park.cell_height);

            IFactoryManager factory = ServiceLocator.Instance.GetService<IFactoryManager>();
            foreach (VODecoration decoration in response.decorations)
            {
                GameEntity entity = factory.CreateEntity(decoration);
                // A null result skips that decoration without error.
                if (entity != null)
                {
                    _entityManager.AddEntity(entity);
                }
            }
        }
    }
}
