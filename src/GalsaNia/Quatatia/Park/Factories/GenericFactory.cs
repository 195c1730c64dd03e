/*
 * Shared factory that turns a template and its saved data into a GameEntity. Templates live in a
 * TemplateRepository, and game object definitions are registered per game_object_type.
 * CreateEntity looks up the definition, sets the sprite and the spatial state from the data's cell
 * and flip, attaches the definition, then calls AddModules; subclasses extend AddModules after
 * calling the base, which adds the state publisher and sound modules. The card id and template id
 * entry points start from default data, and the non-generic members let callers use any factory
 * through its interfaces.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Factories
{
	public class GenericFactory<TTemplate, TData> : IGameObjectDefinitionRepository, IQuataTiaEntityFactory
		where TTemplate : VOParkObjectTemplate
		where TData : VOParkObject, new()
	{
		protected IMessageBus _messageBus;

		private string _resourcePrefix;

		private Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;

		protected ExecutionBatchManager _executionBatchManager;

		private TemplateRepository<TTemplate> _templates;

		private ISoundManager _soundManager;

		public TemplateRepository<TTemplate> Templates
		{
			get { return _templates; }
		}

		public GenericFactory(IMessageBus messageBus, string resourcePrefix, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
		{
			_messageBus = messageBus;
			_resourcePrefix = resourcePrefix;
			_executionBatchManager = executionBatchManager;
			_gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
			_templates = new TemplateRepository<TTemplate>();
			_soundManager = soundManager;
		}

		public void SetGameObjectDefinition(string id, GameObjectDefinition def)
		{
			_gameObjectDefinitions[id] = def;
		}

		public GameEntity CreateNewEntityFromCard(int cardId)
		{
			// New entities start from a default TData, so the cell, the flip and other saved
			// fields hold their default values.
			TTemplate template = _templates.GetTemplateByCardID(cardId);
			if (template == null)
			{
				throw new KeyNotFoundException("No template found for cardid " + cardId);
			}
			TData data = new TData();
			return CreateEntity(template, data);
		}

		public GameEntity CreateNewEntityByTemplateId(int templateId)
		{
			TTemplate template = _templates.GetTemplate(templateId);
			if (template == null)
			{
				Logger.Log("Missing Template! : " + templateId, LogLevel.Error);
				throw new KeyNotFoundException("No template found for template id " + templateId);
			}
			TData data = new TData();
			return CreateEntity(template, data);
		}

		public GameEntity CreateEntity(TData data)
		{
			// A missing template throws KeyNotFoundException here, while a missing definition in
			// the next overload only logs and returns null, so callers must handle both.
			TTemplate template = _templates.GetTemplate(data.TemplateId);
			if (template == null)
			{
				throw new KeyNotFoundException("No template found for template id " + data.TemplateId);
			}
			return CreateEntity(template, data);
		}

		public GameEntity CreateEntity(TTemplate template, TData data)
		{
			if (!_gameObjectDefinitions.ContainsKey(template.game_object_type))
			{
				Logger.Log("No gameObject Definition found for " + template.game_object_type, LogLevel.Error);
				return null;
			}

			GameObjectDefinition definition = _gameObjectDefinitions[template.game_object_type];
			GameEntity gameEntity = new GameEntity();
			gameEntity.Renderer = new SpriteRenderModule();
			// The sprite name is the prefix and the type joined by a dot, for example buildings.
			// followed by the type for BuildingFactory.
			gameEntity.Renderer.SpriteName = _resourcePrefix + "." + template.game_object_type;
			gameEntity.Renderer.Layer = "GameObject";
			gameEntity.Spatial = new SpatialModule(gameEntity);
			// Places the entity at the data's cell, using a Clone of the definition's occupation
			// rather than the shared set itself.
			gameEntity.Spatial.Reset(data.cell_x, data.cell_y, definition.occupation.Clone());
			if (data.flipped)
			{
				gameEntity.Spatial.Flip();
			}
			gameEntity.AddModule(definition);
			// The definition is attached before AddModules, and the state becomes UPDATEABLE only
			// after all modules are in place.
			AddModules(gameEntity, template, data, definition);
			gameEntity.CurrentState = GameEntityState.UPDATEABLE;
			return gameEntity;
		}

		public GameEntity CreateEntityPreview(TTemplate template)
		{
			// Previews use default data, the NGUI layer and no spatial reset, but they get the
			// same modules through AddModules.
			TData data = new TData();

			if (!_gameObjectDefinitions.ContainsKey(template.game_object_type))
			{
				Logger.Log("No gameObject Definition found for " + template.game_object_type, LogLevel.Error);
				return null;
			}

			GameObjectDefinition definition = _gameObjectDefinitions[template.game_object_type];
			GameEntity gameEntity = new GameEntity();
			gameEntity.Renderer = new SpriteRenderModule();
			gameEntity.Renderer.SpriteName = _resourcePrefix + "." + template.game_object_type;
			gameEntity.Renderer.Layer = "NGUI";
			if (data.flipped)
			{
				gameEntity.Spatial.Flip();
			}
			gameEntity.AddModule(definition);
			AddModules(gameEntity, template, data, definition);
			gameEntity.CurrentState = GameEntityState.UPDATEABLE;
			return gameEntity;
		}

		protected virtual void AddModules(GameEntity entity, TTemplate template, TData data, GameObjectDefinition gameObjectDefinition)
		{
			entity.AddModule(new SpatialStatePublisherModule(_messageBus));
			entity.AddModule(new Assets.Quatatia.Park.Factories.SoundModule(_soundManager));
		}

		public string GetCardImageName(int cardID)
		{
			TTemplate template = _templates.GetTemplateByCardID(cardID);
			if (template != null && _gameObjectDefinitions.ContainsKey(template.game_object_type))
			{
				GameObjectDefinition gameObjectDefinition = _gameObjectDefinitions[template.game_object_type];
				// Only the first component with id base is used, and its skin plus _1 is the image
				// name. Null comes back when the card, the definition or the base component is
				// missing.
				foreach (GameObjectComponentRef component in gameObjectDefinition.Components)
				{
					if (component.id == "base")
					{
						return component.skin + "_1";
					}
				}
			}
			return null;
		}

		public VOParkObjectTemplate GetTemplateByCardID(int cardId)
		{
			return Templates.GetTemplateByCardID(cardId);
		}

		public VOParkObjectTemplate GetTemplate(int templateId)
		{
			return Templates.GetTemplate(templateId);
		}

		public VOParkObjectTemplate GetTemplateByType(string gameObjectType)
		{
			return Templates.GetTemplateByType(gameObjectType);
		}

		public GameEntity CreateEntity(VOParkObject data)
		{
			// Casts to TData, so passing another park object type throws InvalidCastException.
			return this.CreateEntity((TData)data);
		}


		public GameObjectDefinition GetGameObjectDefinition(string id)
		{
			return _gameObjectDefinitions.ContainsKey(id) ? _gameObjectDefinitions[id] : null;
		}
	}
}
