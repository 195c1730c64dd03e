/*
 * Reports the statistics count of one action for one id as task progress, read again on every call
 * so progress follows the current statistic.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	public class StatActionProgress :ITaskProgress
	{
		private IStatistics _statistic;
		private string _action;
		private int _id;
		
		public StatActionProgress(IStatistics statistic, string action, int id)
		{
			_statistic = statistic;
			_action =action;
			_id = id;
		}
		
		public float CalcProgress()
		{
			return (float)_statistic.GetActionAmount(_action, _id);
		}
	}
}
