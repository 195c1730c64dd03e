/*
 * Supplies a task's picture as a fixed sprite name given at construction; it never provides a
 * card.
 */
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
		public class TaskIconImageProvider : ITaskIconProvider
	{
		private string _iconName;
		
		public TaskIconImageProvider(string iconName)
		{
			_iconName = iconName;
		}
		
		public string GetIconName()
		{
			return _iconName;	
		}
		
		public ICard GetTaskCard()
		{
			return null;
		}
	}
}
