namespace GalsaNia.Quatatia.Modules.Statistics
{
    /// <summary>
    /// Server answer for a single statistic.
    /// </summary>
    public class GetStatisticResponse
    {
        public string Field { get; set; }

        public float Value { get; set; }
    }
}
