/*
 * Stores component definitions by string id, with Add forwarding to the base AddDefinition.
 */
using System;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Park
{
	public class GameComponentRepository : Definitions<String,GameObjectComponentDefinition>
	{
		public GameComponentRepository()
		{
		}

		public void Add(string key, GameObjectComponentDefinition comp) 
		{
			this.AddDefinition(key, comp);
		}
	}
}
