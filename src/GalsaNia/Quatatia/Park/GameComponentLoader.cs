/*
 * Reads component definitions from a serialized graph into a GameComponentRepository. Each
 * gamecomponent node becomes a definition holding its visualobject children, and each of those
 * holds element children with a cell, a type taken from the element's first child node, and offset
 * and scale values. Definitions are stored under their id attribute.
 */
using System.Globalization;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park
{
	public class GameComponentLoader : IGraphLoader
	{
		private GameComponentRepository _repo;

		public GameComponentLoader(GameComponentRepository repo) 
		{
			_repo = repo;
		}

		public void Load(IGraphSerializer element)
		{
			foreach(IGraphSerializer gameComponentNode in element.GetChildNodes("gamecomponent")) 
			{
				GameObjectComponentDefinition def = LoadComponent(gameComponentNode);
				
				if(def != null)
				{
					_repo.Add(def.id, def);
				}
			}
		}

		private GameObjectComponentDefinition LoadComponent(IGraphSerializer gameComponentNode) {
			
			GameObjectComponentDefinition definition = new GameObjectComponentDefinition();
			// An absent id or type becomes an empty string, and the id is the key Load stores the
			// definition under.
			definition.id = gameComponentNode.GetAttribute("id", string.Empty);
			definition.type = gameComponentNode.GetAttribute("type", string.Empty);

			
			foreach(IGraphSerializer visualObjectNode in gameComponentNode.GetChildNodes("visualobject")) 
			{
				definition.visualObjects.Add(LoadVisualObject(visualObjectNode));
			}
			
			return definition;
		}
		
		private VisualObjectDefinition LoadVisualObject(IGraphSerializer visualObjectNode)
		{
			VisualObjectDefinition def = new VisualObjectDefinition();
			def.id = visualObjectNode.GetAttribute("id", string.Empty);

			foreach(IGraphSerializer childNode in visualObjectNode.GetChildNodes("element")) {
				def.elements.Add(LoadVisualElement(childNode));
			}

			return def;
		}
		
		private VisualElementDefinition LoadVisualElement(IGraphSerializer elementNode)
		{
			VisualElementDefinition result = new VisualElementDefinition();
			// Missing cellX or cellY default to 0; non-numeric values make int.Parse throw
			// FormatException.
			result.cell = Cell.GetCell(int.Parse(elementNode.GetAttribute("cellX", "0")),int.Parse(elementNode.GetAttribute("cellY", "0")));

			// Takes the first child whatever its name; its element name becomes the visual type,
			// and its attributes supply suffix, offsets and scale.
			IGraphSerializer node = elementNode.GetChildNode("*", 0);
			result.type = node.Name;
			result.suffix = node.GetAttribute("suffix", string.Empty);
			// Missing offsetX or offsetY default to "0", like the cell.
			result.offsetX = int.Parse(node.GetAttribute("offsetX", "0"));
			result.offsetY = int.Parse(node.GetAttribute("offsetY", "0"));
			// Scale defaults to 1.0; float.Parse uses the invariant culture's decimal separator.
			result.scale = float.Parse(node.GetAttribute("scale", "1.0"), CultureInfo.InvariantCulture);

			return result;
		}
	}
}
