/*
 * Builds the tip list from a graph. Each "tipp" child becomes a Tip whose keys come from its
 * "loca" text with "_title" and "_content" appended. "params" children are flattened into key and
 * gameconstant pairs. The list is created on the first added tip, so GetTips returns null until
 * Load has added one.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tips
{
	public class TipManager : IGraphLoader, ITipManager
	{
		private List<ITip> _tips;

		public TipManager()
		{
			
		}

		public void Load(IGraphSerializer element)
		{
			foreach (var tip in element.GetChildNodes("tipp"))
			{
				AddTip(tip);
			}
		}

		private void AddTip(IGraphSerializer tip)
		{
			if (_tips == null)
			{
				_tips = new List<ITip>();
			}

			var name = tip.GetChildNode("loca").Text;
			string[] parameter = null;
			var children= tip.GetChildNodes("params");
			if (children != null)
			{
				// Example: two params nodes give [key0, const0, key1, const1]; a missing attribute
				// is stored as an empty string.
				parameter = new string[children.Count() * 2];
				for (int i = 0; i < children.Count(); i++)
				{
					var param = children.ToArray()[i];
					parameter[i * 2] = param.GetAttribute("key", string.Empty);
					parameter[i * 2 + 1] = param.GetAttribute("gameconstant", string.Empty);
				}
			} 
			// Example: loca text "tip_zoo" gives the keys "tip_zoo_title" and "tip_zoo_content".
			_tips.Add(new Tip(name + "_title", name + "_content", parameter));
		}

		public IEnumerable<ITip> GetTips()
		{
			
			return _tips;
		}

	}
}
