/*
 * Plain data holders for loaded component definitions: a component holds visual objects, each
 * holding positioned, offset and scaled visual elements.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park {
	public class VisualElementDefinition {
		public Cell 	cell;
		public string 	type;
		public string 	suffix;
		public int 		offsetX;
		public int 		offsetY;
		public float 	scale;

	}
	
	public class VisualObjectDefinition {
		
		public string 					id;
		/// <summary>
		/// Lists start empty so loaders can append to them without creating them first.
		/// </summary>
		public List<VisualElementDefinition> 	elements = new List<VisualElementDefinition>();

	}

	public class GameObjectComponentDefinition {

		public string 					id;
		public string 					type;
		public List<VisualObjectDefinition>		visualObjects = new List<VisualObjectDefinition>();

	}

}
