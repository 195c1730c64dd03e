/*
 * Contract to fetch level unlock rewards and to show a level-up preview; both calls return
 * nothing.
 */
namespace GalsaNia.Quatatia.Modules.Rewards
{
    public interface IRewardManager
    {
        void GetLevelUnlockRewards();
        void ShowLevelUpPreview();
    }
}
