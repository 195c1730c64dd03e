/*
 * Message broadcasting an NPC's id and its remaining cooldown, which is null when there is none.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Npcs
{
	public class NpcMessage : MessageBase
	{
		public NpcMessage(object sender, int? cooldown, int id)
			: base(sender)
		{
			Cooldown = cooldown;
			Id = id;
		}

		public int? Cooldown { get; private set; }

		public int Id { get; private set; }
	}
}
