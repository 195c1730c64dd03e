/*
 * Plain data describing a game object: occupied and influence cells, a spot range, a type, and
 * references to components by id; Components stays null until assigned.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park {

	public class GameObjectComponentRef 
	{
		public string   id;
		public string   compref;
		public string   type;
		public string   skin;
		public string   resourcePack;
		public string   state;
		
	}

	public class GameObjectDefinition 
	{
		public CellSet occupation;
		public CellSet influence;
		public int 							spotrange;
		public string 						type;

		/// <summary>
		/// List of <see cref="GameObjectComponentRef"/>
		/// </summary>
		public List<GameObjectComponentRef>	Components { get; set; }
	}
}
