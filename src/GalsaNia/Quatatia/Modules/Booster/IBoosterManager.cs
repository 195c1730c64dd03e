/*
 * Booster pack actions: look for an opened pack, count packs, open one by quality id, and reveal
 * or redeem cards.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
    public interface IBoosterManager
    {
        void CheckForOpenBooster();

        void GetBoosterCount();

        void OpenBooster(int qualityId);

        void RevealCard(int slotId);

        void RevealRandomCards(int boosterId);

        void RedeemCards(int boosterId);
    }
}
