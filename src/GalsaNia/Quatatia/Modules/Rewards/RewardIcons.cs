/*
 * Constant icon names for the bronze, silver and gold boosters, the random card chance, the
 * friends gift box and money.
 */
namespace GalsaNia.Quatatia.Modules.Rewards
{
    public static class RewardIcons
    {
        public const string BOOSTER_BRONZE = "bronze_booster";
        public const string BOOSTER_SILVER = "silver_booster";
        public const string BOOSTER_GOLD = "gold_booster";
        public const string RANDOM_CARD = "cards_chance";
        public const string FRIENDS_PRESENT = "friends_giftbox";
        public const string MONEY = "icon_money";
    }
}
