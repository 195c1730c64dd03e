/*
 * Builds enclosure entities and keeps the attachment templates that belong with them. Each
 * enclosure gets a data provider that holds a reference back to this factory, plus a container,
 * wobble, a border and ground. Placement and breeding depend on the instance check; influence and
 * a keeper job provider also need attachement_count to differ from -1, which is the value
 * GetPreviewEntity uses. SetAttachments loads or merges attachment templates and links them to
 * enclosure templates, and the GetAttachmentTemplate overloads look them up by card or by
 * enclosure type.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Park.Factories
{
	public class EnclosureFactory : GenericFactory<VOEnclosureTemplate, VOEnclosure>
	{
		private readonly IInfluenceMap _influenceMap;

		private readonly IInstanceManager _instanceManager;

		private readonly IJobProviderRegistry _registry;

		private List<VOAttachementTemplate> _attachmentTemplates;

		public EnclosureFactory(IInstanceManager instanceManager, IMessageBus messageBus, IJobProviderRegistry registry, IInfluenceMap influenceMap, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
			: base(messageBus, "enclosure", executionBatchManager, soundManager)
		{
			_registry = registry;
			_influenceMap = influenceMap;
			_instanceManager = instanceManager;
		}

		protected override void AddModules(GameEntity entity, VOEnclosureTemplate template, VOEnclosure data, GameObjectDefinition gameObjectDefinition)
		{
			base.AddModules(entity, template, data, gameObjectDefinition);
			EnclosureDataProvider enclosureDataProvider = new EnclosureDataProvider(entity, template, data, _executionBatchManager, this);
			entity.AddModule(enclosureDataProvider);
			entity.AddModule(new EnclosureContainerModule(entity, _messageBus));
			entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.ENCLOSURE_WOBBLE_MAGNITUDE, EntityEffectValues.ENCLOSURE_WOBBLE_DURATION));
			// Kept in a local because its SpotCells are the cells the job provider below is given.
			BorderModule borderModule = new BorderModule();
			entity.AddModule(borderModule);
			entity.AddModule(new GroundModule());
			if (_instanceManager.Current.IsOwn != _instanceManager.Switching)
			{
				entity.AddModule(new EnclosurePlacableModule(entity));
				entity.AddModule(new EnclosureBreedingModule());
			}
			// Unlike buildings and decorations, the job provider here gets the border's SpotCells
			// rather than the definition's influence.
			if (data.attachement_count != -1 && _instanceManager.Current.IsOwn != _instanceManager.Switching)
			{
				InfluenceData influenceData = new InfluenceData();
				influenceData[JobType.Enclosures] = 1f;
				entity.AddModule(new EnclosureInfluenceModule(_influenceMap, influenceData));
				int requiredSpotRange = (int)GalsaNia.Quatatia.Services.Const.Get("employee_radius_keeper");
				entity.AddModule(new RangedJobProviderModule(_instanceManager, _registry, borderModule.SpotCells, requiredSpotRange, enclosureDataProvider));
			}
		}

		public GameEntity GetPreviewEntity(string name)
		{
			// Looks up by game_object_type; for example, the name lion gives enc_lion_small.
			VOEnclosureTemplate template = Templates.GetTemplate("enc_" + name + "_small");
			GameEntity gameEntity = CreateEntity(template, new VOEnclosure
			{
				attachement_count = -1
			});
			// Places the preview at the origin with a fixed CellSet, replacing the definition's
			// occupation that CreateEntity set.
			gameEntity.Spatial.Reset(0f, 0f, new CellSet(0, 0, 4, 4));
			return gameEntity;
		}

		public void SetAttachments(IEnumerable<VOAttachementTemplate> attachmentTemplates)
		{
			// A null or empty list is replaced with a copy of the input; otherwise the new entries
			// are merged into the existing list.
			if (_attachmentTemplates == null || _attachmentTemplates.Count() == 0)
			{
				_attachmentTemplates = attachmentTemplates.ToList();
			}
			else
			{
				VOAttachementTemplate.UpdateOrExtendTemplates(_attachmentTemplates, attachmentTemplates);
			}
			// Each attachment is paired with the first enclosure template whose enclosure_types
			// equals its type_flags. Unmatched attachments are skipped, and if two attachments
			// match the same enclosure template, the later one in the list wins.
			foreach (var item in from each in _attachmentTemplates.Select((VOAttachementTemplate each) => new
				{
					AttachmentTemplate = each,
					EnclosureTemplate = Templates.GetTemplates().FirstOrDefault((VOEnclosureTemplate eachInner) => eachInner.enclosure_types == each.type_flags)
				})
				where each.EnclosureTemplate != null
				select each)
			{
				item.EnclosureTemplate.AttachmentTemplate = item.AttachmentTemplate;
			}
		}

		public void ClearAttachments()
		{
			// Only the list is emptied; AttachmentTemplate links already set on enclosure
			// templates stay in place.
			if (_attachmentTemplates != null)
			{
				_attachmentTemplates.Clear();
			}
		}

		public VOAttachementTemplate GetAttachmentTemplate(ICard card)
		{
			// Needs SetAttachments to have run first, since LINQ throws ArgumentNullException on a
			// null list.
			return _attachmentTemplates.FirstOrDefault((VOAttachementTemplate each) => each.card_id == card.Id);
		}

		public VOAttachementTemplate GetAttachmentTemplate(EnclosureDataProvider enclosure)
		{
			string encName = string.Empty;
			// With two or more underscores the name is cut before the second one, so
			// enc_lion_small becomes enc_lion; with fewer, the whole type is used. Either way the
			// match is on a ground_type such as enc_lion_attachment.
			if (enclosure.GameObjectType.IndexOf('_') != enclosure.GameObjectType.LastIndexOf('_'))
			{
				encName = enclosure.GameObjectType.Substring(0, enclosure.GameObjectType.IndexOf('_', enclosure.GameObjectType.IndexOf('_') + 1));
			}
			else
			{
				encName = enclosure.GameObjectType;
			}
			return _attachmentTemplates.FirstOrDefault((VOAttachementTemplate each) => encName + "_attachment" == each.ground_type);
		}
	}
}
