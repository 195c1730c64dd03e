/*
 * Holds a tip's name and content keys and returns them unchanged.
 */
namespace GalsaNia.Quatatia.Modules.Tips
{
	class Tip : ITip
	{
		private string _name;

		private string _content;
		public Tip(string name, string content,params string[] p) 
		{
			_name = name;
			_content = content;
		}

		public string GetContent()
		{
			return _content;
		}

		public string GetName()
		{
			return _name;
		}
	}
}
