/*
 * A message-bus message from a swipe list that carries a type string, such as the drag-finished
 * constant.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
	public class SwipeListMessage : MessageBase
	{
		public SwipeListMessage(object sender, string type) : base(sender)
		{
			Type = type;
		}
	
		public static string DRAG_FINISHED = "dragFinished";
		public string Type {get; set; }
	}
}
