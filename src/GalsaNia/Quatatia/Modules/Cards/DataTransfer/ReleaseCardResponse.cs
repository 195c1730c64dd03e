/*
 * Reply to a release call, holding the card, a success flag and the granted_xp value.
 */
namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
	using GalsaNia.Quatatia.User;

	public class ReleaseCardResponse
	{
		public ReleaseCardResponse()
		{
		}

		public VOCard Card { get; set; }
		public bool Success { get; set; }
		public ReceivedXp granted_xp { get; set; }	
	}
}
