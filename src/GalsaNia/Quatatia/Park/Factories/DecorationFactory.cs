/*
 * Builds decoration entities on GenericFactory and adds wobble and a DecorationDataProvider to
 * each one. When exactly one of Current.IsOwn and Switching is true, a decoration also gets
 * placement and an influence on the Decorations job type, scaled by popularity. Plants also get a
 * pin. Under the same instance check they get a job provider whose range is the configured
 * gardener radius and which reads the same data provider.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Factories
{
	public class DecorationFactory : GenericFactory<VODecorationTemplate, VODecoration>
	{
		private IJobProviderRegistry _registry;

		private IInfluenceMap _influenceMap;

		private IInstanceManager _instanceManager;

		public DecorationFactory(IInstanceManager instanceManager, IMessageBus messageBus, IJobProviderRegistry registry, IInfluenceMap influenceMap, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
			: base(messageBus, "deco", executionBatchManager, soundManager)
		{
			_registry = registry;
			_influenceMap = influenceMap;
			_instanceManager = instanceManager;
		}

		protected override void AddModules(GameEntity entity, VODecorationTemplate template, VODecoration data, GameObjectDefinition gameObjectDefinition)
		{
			// A null data is logged as an error, and the method then goes on.
			if (data == null)
			{
				Logger.Log("[Deco] data cannot be null", LogLevel.Error);
			}
			base.AddModules(entity, template, data, gameObjectDefinition);
			entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.DECORATION_WOBBLE_MAGNITUDE, EntityEffectValues.DECORATION_WOBBLE_DURATION));
			DecorationDataProvider decorationDataProvider = new DecorationDataProvider(entity, template, data, _executionBatchManager);
			entity.AddModule(decorationDataProvider);
			if (_instanceManager.Current.IsOwn != _instanceManager.Switching)
			{
				entity.AddModule(new GenericEntityPlacableModule(entity));
				InfluenceData influenceData = new InfluenceData();
				// The weight is the base-10 log of popularity: 1 gives 0, 10 gives 1 and 100 gives
				// 2, so each tenfold rise adds one.
				influenceData[JobType.Decorations] = (float)Math.Log10(template.popularity);
				entity.AddModule(new InfluenceModule(_influenceMap, influenceData));
			}
			// The plant check sits outside the instance check, so every plant gets its pin; only
			// its job provider depends on the instance state.
			if (template.decoration_type == "plant")
			{
				entity.AddModule(new PinModule(_messageBus, "standardpin"));
				if (_instanceManager.Current.IsOwn != _instanceManager.Switching)
				{
					int requiredSpotRange = (int)GalsaNia.Quatatia.Services.Const.Get("employee_radius_gardener");
					entity.AddModule(new RangedJobProviderModule(_instanceManager, _registry, gameObjectDefinition.influence, requiredSpotRange, decorationDataProvider));
				}
			}
		}
	}
}
