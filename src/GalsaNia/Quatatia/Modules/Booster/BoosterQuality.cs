namespace GalsaNia.Quatatia.Modules.Booster
{
    /// <summary>
    /// Booster pack quality; the number is the server's quality id (openBooster, buyBooster).
    /// </summary>
    public enum BoosterQuality
    {
        Bronze = 1,
        Silver = 2,
        Gold = 3
    }
}
