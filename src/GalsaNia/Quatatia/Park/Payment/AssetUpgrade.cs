namespace GalsaNia.Quatatia.Park.Payment
{
    /// <summary>
    /// Upgrade levels of a park asset, passed as the amount of a payment request.
    /// </summary>
    public static class AssetUpgrade
    {
        public static class PriceLevel
        {
            /// <summary>
            /// Finish at once: the price is paid one time.
            /// </summary>
            public const int Instant = 1;
        }
    }
}
