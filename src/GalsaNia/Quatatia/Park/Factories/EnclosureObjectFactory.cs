/*
 * Builds enclosure object entities and finds the object template that fits a given enclosure. Each
 * object gets a data provider and wobble. Under the instance check it also gets placement, and
 * types listed in interactiveTypes also get a charge module and a pin.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Park.Factories
{
	public class EnclosureObjectFactory : GenericFactory<VOEnclosureObjectTemplate, VOEnclosureObject>
	{
		private IInstanceManager _instanceManager;

		public EnclosureObjectFactory(IInstanceManager instanceManager, IMessageBus messageBus, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
			: base(messageBus, "enclosureObjects", executionBatchManager, soundManager)
		{
			_instanceManager = instanceManager;
		}

		/// <summary>
		/// Matched exactly against template.enclosure_object_type through Array.IndexOf.
		/// </summary>
		private static string[] interactiveTypes = new string[3] { "drinking", "toy", "feeding" };

		protected override void AddModules(GameEntity entity, VOEnclosureObjectTemplate template, VOEnclosureObject data, GameObjectDefinition gameObjectDefinition)
		{
			base.AddModules(entity, template, data, gameObjectDefinition);
			entity.AddModule(new EnclosureObjectDataProvider(entity, template, data, _executionBatchManager));
			entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.ENCLOSUREOBJECT_WOBBLE_MAGNITUDE, EntityEffectValues.ENCLOSUREOBJECT_WOBBLE_DURATION));
			if (_instanceManager.Current.IsOwn != _instanceManager.Switching)
			{
				entity.AddModule(new EnclosureObjectPlacementModule(entity));
				if (Array.IndexOf(interactiveTypes, template.enclosure_object_type) > -1)
				{
					// The IChargeable is fetched from modules already on the entity, so this call
					// has to come after them.
					entity.AddModule(new ChargeModule(entity, entity.GetModule<IChargeable>()));
					entity.AddModule(new PinModule(_messageBus, "variant1pin"));
				}
			}
		}

		public VOEnclosureObjectTemplate GetTemplateByEnclosure(EnclosureDataProvider enclosure, EnclosureObjectType objectType)
		{
			string input = string.Empty;
			// Takes the text between the first and second underscore, so enc_lion_small gives
			// lion. With a single underscore it takes everything after it, and with none IndexOf
			// returns -1, so the whole type is used.
			if (enclosure.GameObjectType.IndexOf('_') != enclosure.GameObjectType.LastIndexOf('_'))
			{
				input = enclosure.GameObjectType.Substring(enclosure.GameObjectType.IndexOf('_') + 1);
				input = input.Substring(0, input.IndexOf('_'));
			}
			else
			{
				input = enclosure.GameObjectType.Substring(enclosure.GameObjectType.IndexOf('_') + 1);
			}
			// Gives, for example, enclitem_lion_ followed by the object type's TypeString, or null
			// if no template has that type.
			return Templates.GetTemplateByType("enclitem_" + input + "_" + objectType.TypeString);
		}
	}
}
