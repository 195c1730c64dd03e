/*
 * Announces that a placement finished, carrying the cell, which callers can reassign.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
	public class PlacementFinishedMessage : MessageBase
	{
		public Cell Cell { get; set; }

		public PlacementFinishedMessage(object sender, Cell cell) : base(sender)
		{
			Cell = cell;
		}
	}
}
