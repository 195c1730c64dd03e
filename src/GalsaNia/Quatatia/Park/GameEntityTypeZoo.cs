/*
 * Adds the park's entity categories to GameEntityType as static instances, each built once in the
 * static constructor with its type string.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Park
{
	public class GameEntityTypeZoo : GameEntityType
	{
		protected GameEntityTypeZoo(string type) : base(type) {}
		
		static GameEntityTypeZoo() 
		{
			ANIMALS = new GameEntityTypeZoo("animals");
			BUILDINGS = new GameEntityTypeZoo("buildings");
			DECORATIONS = new GameEntityTypeZoo("decorations");
			ENCLOSURES = new GameEntityTypeZoo("enclosures");
			ENCLOSURE_OBJECTS = new GameEntityTypeZoo("enclosureObjects");
			NPC = new GameEntityTypeZoo("npcs");
		}

		/// <summary>
		/// Exposed as the base GameEntityType; some type strings differ from the property names,
		/// e.g. NPC is "npcs" and ENCLOSURE_OBJECTS is "enclosureObjects".
		/// </summary>
		public static GameEntityType ANIMALS { get; private set; }
		public static GameEntityType BUILDINGS { get; private set; }
		public static GameEntityType DECORATIONS { get; private set; }
		public static GameEntityType ENCLOSURES { get; private set; }
		public static GameEntityType ENCLOSURE_OBJECTS { get; private set; }
		public static GameEntityType NPC { get; private set; }		
    }
}
