/*
 * Contract for a friend entry holding profile, job and trading data, plus counts of babies and of
 * animals by card rarity.
 */
using GalsaNia.Quatatia.Modules.Cards;
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public interface IFriend
    {
        int Id { get; set; }
        int UserId { get; set; }
		string Note { get; set; }
		string Name { get; set; }
		int Level { get; set; }
		int ZooSize { get; set; }
        /// <summary>
        /// JobsSum and StarIcon have only getters, so callers cannot assign them through this
        /// interface.
        /// </summary>
        int JobsSum { get; }
		string StarIcon { get; }
        FriendState State { get; set; }
        DateTime Created { get; set; }
        int AvatarId { get; set; }
        int JobsDone { get; set; }
        int JobsOpen { get; set; }
        bool TradingPossible { get; set; }
        bool friend_collected_star { get; set; }
		int GetBabyCount();
        int GetAnimalCount(CardRarity rarity);
    }
}
