/*
 * Names the visual effects that can be played, such as money and xp gains or placement smoke; None
 * is value 0 and so the default.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
    public enum EffectType
    {
        None,
        AnimalPinEffect,
        BabyPlacementEffect,
        CardFlipEffect,
        CollectTrash,
        MoneyGainEffect,
        PinEffectWater,
        PlacementSmokeEffect,
        RechargeEffect,
        RewardText,
        SpawnEmployeeEffect,
        StarCollectedEffect,
        XpGainEffect,
        ZoomEffect
    }
}
