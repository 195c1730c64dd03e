/*
 * Plain data record of a user's holding of one card: id, counts, last action and two flags.
 */
namespace GalsaNia.Quatatia.Modules.Cards
{
    public class UserHasCardData
    {
        public int id { get; set; }
        public int count { get; set; }
        public int last_action { get; set; }
        public int xp_count { get; set; }

        public bool built { get; set; }

        public bool man_unlocked { get; set; }
    }
}
