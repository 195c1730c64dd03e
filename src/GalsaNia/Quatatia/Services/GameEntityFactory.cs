/*
 * Builds a new GameEntity on each call. The entity draws the sprite named by the template string
 * on the GameObject layer and gets a spatial module bound to that same entity.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using UnityEngine;
namespace GalsaNia.Quatatia.Services
{
	public class GameEntityFactory : IGameEntityFactory
	{
		
		public GameEntityFactory (){}
		
		
		public GameEntity CreateEntity (string templatename)
		{
			GameEntity entity = new GameEntity();
			entity.Renderer = new SpriteRenderModule();
			entity.Renderer.SpriteName = templatename;
			entity.Renderer.Layer = "GameObject";
			entity.Spatial = new SpatialModule(entity);
			return entity;	
		}
	}
}
