/*
 * Reports the statistics set amount for one action name as task progress, read again from the
 * statistics service on each call.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	public class StatActionSetProgress : ITaskProgress
	{
		private IStatistics _statistic;
		private string _action;
		
		public StatActionSetProgress(IStatistics statistic, string action)
		{
			_statistic = statistic;
			_action =action;
		}
		
		public float CalcProgress()
		{
			return _statistic.GetActionSetAmount(_action);
		}
	}
}
