/*
 * Builds NPC game entities from templates. Each entity gets a sprite renderer, a spatial module, a
 * game object definition, an optional pin, an NpcDataProvider and an AgentModule driven by
 * NpcBehaviour, and is then registered with the current instance's entity manager. One entry point
 * takes saved park data and copies it into the provider. The other takes a card id and keeps the
 * fresh empty VONpc. Both then place the entity on a fixed cell.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Games.ZooMobile;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Npcs
{
	public class NpcFactory : CharacterFactory, IQuataTiaEntityFactory
	{
		private readonly TemplateRepository<VONpcTemplate> _templates;

		private readonly IMessageBus messageBus;

		public NpcFactory(IInstanceManager instanceManager)
			: base(instanceManager)
		{
			_templates = new TemplateRepository<VONpcTemplate>();

			messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
		}

		public TemplateRepository<VONpcTemplate> Templates
		{
			get { return _templates; }
		}

		public GameEntity CreateEntity(VONpcTemplate template, PathNetwork pathNetwork)
		{
			GameEntity entity = new GameEntity();

			entity.Renderer = new SpriteRenderModule();
			entity.Renderer.SpriteName = "npc_" + template.Skin;
			entity.Renderer.Layer = "Agent";

			entity.Spatial = new SimpleSpatialModule(entity);
			// The game object definition is keyed by the template's skin, the same value that
			// forms the sprite name.
			entity.AddModule(_gameObjectDefinitions[template.Skin]);
			
			// The pin is added before the NpcDataProvider because, in the own park, that
			// provider's constructor reads the PinModule from the entity.
			if (ZooMobileParkManager.InOwnPark)
			{
				entity.AddModule(new PinModule(messageBus, "npcStar"));
			}
			
			entity.AddModule(new NpcDataProvider(entity, template, new VONpc(), GameEntityTypeZoo.NPC,
			                                     ServiceLocator.Instance.GetService<ExecutionBatchManager>()));
			// Created after the data provider is added, because the NPC behaviour is handed that
			// provider.
			entity.AddModule(CreateAgentModule(template.Skin, pathNetwork, entity.GetModule<NpcDataProvider>()));
			
			_instanceManager.Current.EntityManager.AddEntity(entity);

			return entity;
		}

		public GameEntity CreateEntity(VOParkObject data)
		{
			PathNetwork pathNetwork = ServiceLocator.Instance.GetService<IInstanceManager>().Current.PathNetwork;
			GameEntity entity = CreateEntity(GetTemplateByTemplateId(data.TemplateId), pathNetwork);
			// The cast throws if data is not a VONpc. Setting the data here also reruns the
			// provider's cooldown check.
			entity.GetModule<NpcDataProvider>().SetData((VONpc) data);
			MoveToEntrance(entity);
			return entity;
		}

		public GameEntity CreateNewEntityByTemplateId(int templateId)
		{
			throw new NotImplementedException();
		}

		public GameEntity CreateNewEntityFromCard(int cardId)
		{
			PathNetwork pathNetwork = ServiceLocator.Instance.GetService<IInstanceManager>().Current.PathNetwork;
			// The entity keeps the empty VONpc made in CreateEntity; callers such as NpcManager
			// set the server data afterwards.
			VONpcTemplate template = (VONpcTemplate) GetTemplateByCardID(cardId);
			GameEntity entity = CreateEntity(template, pathNetwork);
			MoveToEntrance(entity);
			return entity;
		}

		public string GetCardImageName(int cardID)
		{
			return string.Empty;
		}

		public VOParkObjectTemplate GetTemplate(int templateId)
		{
			return GetTemplateByTemplateId(templateId);
		}

		public VOParkObjectTemplate GetTemplateByCardID(int cardId)
		{
			return Templates.GetTemplateByCardID(cardId);
		}


		public VOParkObjectTemplate GetTemplateByType(string gameObjectType)
		{
			throw new NotImplementedException();
		}

		public void MoveToEntrance(GameEntity character)
		{
			// Places the character on the cell at fixed coordinates. If Cell.GetCell returns null,
			// the character stays where it is.
			Cell cell = Cell.GetCell(75, 92);
			if (cell != null)
			{
				character.Spatial.MoveTo(cell);	
			}
		}
		
		protected AgentModule CreateAgentModule(string id, PathNetwork pathNetwork, NpcDataProvider provider)
		{
			return new AgentModule(new NpcBehaviour(pathNetwork, provider));
		}

		private VONpcTemplate GetTemplateByTemplateId(int cardTemplateId)
		{
			return Templates.GetTemplate(cardTemplateId);
		}

		GameObjectDefinition IQuataTiaEntityFactory.GetGameObjectDefinition(string id)
		{
			return GetGameObjectDefinition(id);
		}
	}
}
