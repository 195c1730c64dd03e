/*
 * Reports one named statistic value, or the sum of several, as task progress, read fresh on each
 * call.
 */
using System;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	public class StatisticTaskProgress : ITaskProgress
	{
		private IStatistics _statistic;
		private string _stat;
		private string[] _stats;
		
		public StatisticTaskProgress(IStatistics statistic, string stat)
		{
			_statistic = statistic;
			_stat =stat;
		}

		public StatisticTaskProgress(IStatistics statistic, params string[] stats)
		{
			_statistic = statistic;
			_stats = stats;
		}
		
		public float CalcProgress()
		{
			// A single string binds to the first constructor, so only the params form sets _stats,
			// which takes priority; an empty array sums to 0.
			if(_stats != null)
			{
				float val = 0;
				foreach(string s in _stats)
				{
					val += _statistic.GetStatValue(s);
				}
				return val; 
			}
			
			return _statistic.GetStatValue(_stat);
		}
	}
}
