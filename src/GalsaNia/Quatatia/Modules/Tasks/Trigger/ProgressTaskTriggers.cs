/*
 * Triggers driven by statistics messages. StatActionTrigger fires when a StatActionChangedMessage
 * names its action string. StatisticChangedTrigger fires when a StatisticChangedMessage names its
 * stat. It also fires on every StatisticsReceivedMessage, whatever the stat.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
	public class StatActionTrigger : BaseTaskTrigger
	{
		private string _action;

		public StatActionTrigger(IMessageBus bus, string action)
		{
			_action = action;

			AddSubscription(bus.Subscribe<StatActionChangedMessage>(OnStatChanged));
		}

		private void OnStatChanged(StatActionChangedMessage msg)
		{
			if (CheckTrigger(msg.Action))
			{
				Trigger();
			}
		}

		protected virtual bool CheckTrigger(string stat)
		{
			// Called on the stored action, so the match is ordinal and case-sensitive, and a null
			// message action gives false.
			if (_action.Equals(stat))
			{
				return true;
			}

			return false;
		}
	}

	public class StatisticChangedTrigger : BaseTaskTrigger
	{
		private string _stat;

		public StatisticChangedTrigger(IMessageBus bus, string stat)
		{
			_stat = stat;

			AddSubscription(bus.Subscribe<StatisticChangedMessage>(OnStatChanged));
			AddSubscription(bus.Subscribe<StatisticsReceivedMessage>(OnStatsReceived));
		}

		/// <summary>
		/// A full statistics delivery may have changed any stat, so this fires without checking
		/// which one.
		/// </summary>
		private void OnStatsReceived(StatisticsReceivedMessage msg)
		{
			Trigger();
		}

		private void OnStatChanged(StatisticChangedMessage msg)
		{
			if (CheckTrigger(msg.Stat))
			{
				Trigger();
			}
		}

		protected virtual bool CheckTrigger(string stat)
		{
			// Same exact, case-sensitive match as StatActionTrigger, against the stat name.
			if (_stat.Equals(stat))
			{
				return true;
			}

			return false;
		}
	}
}
