/*
 * Parameter holder carrying a single integer named card.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendGiftFetchedParams
    {
        public int card { get; set; }
    }
}
