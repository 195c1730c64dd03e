/*
 * Reward kinds with explicit values 0 through 11, so each number maps to exactly one kind.
 */
namespace GalsaNia.Quatatia.Modules.Rewards
{
    public enum RewardType
    {
        Money = 0, 
        Premium = 1, 
        Booster = 2, 
        Card = 3,
        RandomCard = 4, 
        RandomCardLevel = 5, 
        Cardset = 6, 
        GiftCard = 7, 
        Xp = 8,
        Animal = 9,
        StoredMoney = 10,
        UserTask = 11
    }
}
