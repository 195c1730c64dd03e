using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Statistics.Scripts
{
    /// <summary>
    /// Lists the user's statistics: each label in ValueLabels shows the localized name
    /// (stat + "_name") and the value of the stat at the same index in StatNames, both set in the
    /// inspector. A stat the user has no value for shows 0.
    /// </summary>
    public class StatisticsWindow : BaseWindow
    {
        public string[] StatNames;
        public UILabel[] ValueLabels;

        private IStatistics _statistics;

        protected override void registerServices()
        {
            base.registerServices();
            _statistics = _serviceLocator.GetService<IStatistics>();
        }

        protected override void Init()
        {
            base.Init();
            for (int i = 0; i < StatNames.Length && i < ValueLabels.Length; i++)
            {
                float value = _statistics.HasStat(StatNames[i]) ? _statistics.GetStatValue(StatNames[i]) : 0f;
                ValueLabels[i].text = Loca.Get(StatNames[i] + "_name") + ": " + value;
            }
        }
    }
}
