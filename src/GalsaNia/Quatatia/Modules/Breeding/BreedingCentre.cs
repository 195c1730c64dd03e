/*
 * Derives upgrade data from UnlockedSlots; with 4 slots: upgrade allowed (below 6), bonus (4−3)×5
 * = 5, next tier 4−3+2 = 3.
 */
namespace GalsaNia.Quatatia.Modules.Breeding
{
  public class BreedingCentre
  {
    public BreedingCentre() { }

    public int UnlockedSlots { get; set; }

    public bool MayUpgrade { get { return UnlockedSlots < 6; } }

    public float BonusCurrentUpgrades { get { return (UnlockedSlots - 3) * 5f; } }

    public int NextUpgradeTier { get { return UnlockedSlots - 3 + 2; } }

  }
}
