/*
 * Builds park building entities on top of GenericFactory, which creates the sprite, the spatial
 * state and the definition and then calls AddModules, which this class extends. Every building
 * gets construction, pin, wobble and data provider modules. Placement, influence and job provider
 * modules are added only when the instance check passes. The building type chooses both the job
 * type its influence counts toward and the configured radius its job provider uses.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Factories
{
	public class BuildingFactory : GenericFactory<VOBuildingTemplate, VOBuilding>
	{
		private IInfluenceMap _influenceMap;

		private IJobProviderRegistry _registry;

		private IInstanceManager _instanceManager;

		public BuildingFactory(GalsaNia.Core.Messages.IMessageBus messageBus, IJobProviderRegistry registry, IInfluenceMap influenceMap, ExecutionBatchManager executionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager)
			: base(messageBus, "buildings", executionBatchManager, soundManager)
		{
			_influenceMap = influenceMap;
			_registry = registry;
			_instanceManager = instanceManager;
		}

		protected override void AddModules(GameEntity entity, VOBuildingTemplate template, VOBuilding data, GameObjectDefinition gameObjectDefinition)
		{
			base.AddModules(entity, template, data, gameObjectDefinition);
			entity.AddModule(new ConstructionModule(data, entity, _messageBus, _executionBatchManager));
			entity.AddModule(new PinModule(_messageBus, "standardpin"));
			entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.BUILDING_WOBBLE_MAGNITUDE, EntityEffectValues.BUILDING_WOBBLE_DURATION));
			// Kept in a local because the ranged job provider below receives this same instance.
			BuildingDataProvider buildingDataProvider = new BuildingDataProvider(entity, template, data, _executionBatchManager);
			entity.AddModule(buildingDataProvider);
			// True when exactly one of Current.IsOwn and Switching is true; when both or neither
			// hold, the building keeps only the modules added above.
			if (_instanceManager.Current.IsOwn != _instanceManager.Switching)
			{
				entity.AddModule(new GenericEntityPlacableModule(entity));
				InfluenceData influenceData = new InfluenceData();
				// FOOD, SOUVENIR, TOILET and TRASH each set weight 1 on their job type; any other
				// type, SHOP included, sets no entry but still gets an InfluenceModule.
				if (template.building_type == BuildingType.FOOD)
				{
					influenceData[JobType.Food] = 1f;
				}
				else if (template.building_type == BuildingType.SOUVENIR)
				{
					influenceData[JobType.Souvenirs] = 1f;
				}
				else if (template.building_type == BuildingType.TOILET)
				{
					influenceData[JobType.Toilets] = 1f;
				}
				else if (template.building_type == BuildingType.TRASH)
				{
					influenceData[JobType.Wastebins] = 1f;
				}
				entity.AddModule(new InfluenceModule(_influenceMap, influenceData));
				// A job provider is added only when the definition has an influence value, and
				// that value is handed to it.
				if (gameObjectDefinition.influence != null)
				{
					string text = null;
					// SHOP and TOILET read the cashier radius and TRASH reads the dustman radius
					// from Const; FOOD, SOUVENIR and every other type fall back to a range of 1.
					if (template.building_type == BuildingType.SHOP || template.building_type == BuildingType.TOILET)
					{
						text = "employee_radius_cashier";
					}
					else if (template.building_type == BuildingType.TRASH)
					{
						text = "employee_radius_dustman";
					}
					int requiredSpotRange = (int)(text != null ? ((int)GalsaNia.Quatatia.Services.Const.Get(text)) : 1);
					// The spot range passed here is the range computed above.
					entity.AddModule(new RangedJobProviderModule(_instanceManager, _registry, gameObjectDefinition.influence, requiredSpotRange, buildingDataProvider));
				}
			}
		}
	}
}
