/*
 * Abstract base for factories that build walking character entities. CreateEntity makes a sprite
 * on the Agent layer named by the id, attaches the definition registered for that id if there is
 * one, and adds the agent module returned by CreateAgentModule, which subclasses can override.
 * GetGameObjectDefinition reads back what SetGameObjectDefinition stored and gives null for
 * unknown ids.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using System.Collections.Generic;
using System.Linq;
namespace GalsaNia.Quatatia.Park.Factories
{
	public abstract class CharacterFactory : IGameObjectDefinitionRepository
	{
		protected readonly IInstanceManager _instanceManager;

		protected Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;

		public CharacterFactory(IInstanceManager instanceManager)
		{
			_instanceManager = instanceManager;
			_gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
		}

		public virtual GameEntity CreateEntity(string id, PathNetwork pathNetwork)
		{
			GameEntity gameEntity = new GameEntity();
			gameEntity.Renderer = new SpriteRenderModule();
			gameEntity.Renderer.SpriteName = id;
			gameEntity.Renderer.Layer = "Agent";
			gameEntity.Spatial = new SimpleSpatialModule(gameEntity);
			// An id with no registered definition still gets an entity, just without a definition
			// module.
			if (_gameObjectDefinitions.ContainsKey(id))
			{
				gameEntity.AddModule(_gameObjectDefinitions[id]);
			}
			GalsaNia.Quatatia.Modules.Agents.AgentModule agentModule = CreateAgentModule(id, pathNetwork);
			gameEntity.AddModule(agentModule);
			return gameEntity;
		}

		protected virtual GalsaNia.Quatatia.Modules.Agents.AgentModule CreateAgentModule(string id, PathNetwork pathNetwork)
		{
			// The default agent has a single stroll behaviour over the given path network.
			return new GalsaNia.Quatatia.Modules.Agents.AgentModule(new IAgentBehaviour[] { new StrollBehaviour(pathNetwork) });
		}

		/// <summary>
		/// Adds the definition, overwriting any existing one for the id.
		/// </summary>
		public void SetGameObjectDefinition(string id, GameObjectDefinition def)
		{
			_gameObjectDefinitions[id] = def;
		}

		public void MoveCharacterToRandomPathCell(GameEntity character)
		{
			// Finds the instance whose EntityManager is the character's own; First throws
			// InvalidOperationException if none matches, and a null random cell leaves the
			// character where it is.
			Cell randomCell = _instanceManager.Instances.First((Instance each) => each.EntityManager == character.EntityManager).PathNetwork.GetRandomCell();
			if (randomCell != null)
			{
				character.Spatial.MoveTo(randomCell);
			}
		}

		public GameObjectDefinition GetGameObjectDefinition(string id)
		{
			return _gameObjectDefinitions.ContainsKey(id) ? _gameObjectDefinitions[id] : null;
		}
	}
}
