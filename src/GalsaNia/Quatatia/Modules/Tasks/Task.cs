/*
 * Tracks progress toward a numeric target relative to a start count and raises progress and
 * fulfilled events. Triggers added through AddTrigger call back into OnTrigger, which asks
 * Evaluate for a new value; the base Evaluate adds one per trigger, and subclasses can compute it
 * instead. UpdateProgress sets the value directly, and Done detaches all triggers.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class Task : ITask
	{
		//*********************************************************************
		// Events
		//*********************************************************************

		#region Events

		public event TaskProgress OnTaskProgress;

		public event TaskFullfilled OnTaskFullfilled;

		#endregion

		//*********************************************************************
		// Members 
		//*********************************************************************

		#region Members

		private float _target;

		private float _startCount;

		/// <summary>
		/// Holds absolute progress: the constructor stores startCount plus startProgress, and
		/// progress toward the target is the difference from _startCount.
		/// </summary>
		private float _currentProgress;

		private List<ITaskTrigger> _triggerList;

		#endregion
		
		public string TaskString
		{
			get;
			set;
		}
		
		public string ProgressText
		{
			// e.g. start 10, current 13, target 5 gives "3/5".
			get{ return (_currentProgress - _startCount) +"/" + _target;}
		}
		
		public float Target
		{
			get{ return _target ;}
		}
		
		public float ProgressPercent
		{
			// Like ProgressText, this subtracts the start count, e.g. start 10, current
			// 13, target 5 gives 0.6.
			get{ return (CurrentProgress - _startCount) / Target;}
		}
		
		public DoTaskAction Action
		{
			get;
			set;

		}

		public float CurrentProgress
		{
			get{ return _currentProgress;}
		}

		public bool IsFinished
		{
			// e.g. start 10 and target 5 finish at 15.
			get{ return _currentProgress >= _target + _startCount;}
		}

		public ITaskIconProvider IconProvider
		{
			get;
			set;
		}

		//*********************************************************************
		// Constructor
		//*********************************************************************

		#region Constructor

		public Task(float target, float startCount, float startProgress)
		{
			_target = target;
			_startCount = startCount;
			_currentProgress = startCount + startProgress;
			_triggerList = new List <ITaskTrigger>();
		}

		#endregion

		//*********************************************************************
		// Methods 
		//*********************************************************************
		#region Methods

		public void AddTrigger(ITaskTrigger trigger)
		{
			// Assignment replaces any earlier callback, so a trigger reports only to the last task
			// it was added to.
			trigger.OnTrigger = new TriggerCallback(OnTrigger);
			_triggerList.Add(trigger);
		}

		/// <summary>
		/// Stop and remove all triggers. 
		/// </summary>
		public void Done()
		{
			foreach (var trigger in _triggerList)
			{
				trigger.Remove();
			}
			_triggerList.Clear();
		}

		private void OnTrigger()
		{
			float newProgress = Evaluate();
			// Trigger progress only moves forward, but the fulfilled check uses the new value, so
			// fulfilled fires on every trigger once the threshold is reached.
			if(newProgress > _currentProgress)
			{
				_currentProgress = newProgress;
				FireProgress();
			}
			
			if(newProgress >= _target + _startCount)
			{
				FireFulfilled();
			}
		}
		
		protected virtual float Evaluate()
		{
			// Counts one step per trigger, e.g. 4 becomes 5.
			return _currentProgress + 1;
		}

		#endregion

		public void UpdateProgress(float newProgress)
		{
			// Unlike OnTrigger, a direct update can lower progress; fulfilled fires on each call
			// while at or above start plus target.
			if(newProgress != _currentProgress)
			{
				_currentProgress = newProgress;
				FireProgress();
			}
			
			if(_currentProgress >= _target + _startCount)
			{
				FireFulfilled();
			}
		}
		
		private void FireFulfilled()
		{
			if (OnTaskFullfilled != null)
			{
				OnTaskFullfilled(this, new TaskEventArgs(this));
			}
		}

		private void FireProgress()
		{
			if (OnTaskProgress != null)
			{
				OnTaskProgress(this, new TaskEventArgs(this));
			}
		}
		
		public void DoAction()
		{
			if(Action != null)
			{
				Action(this);
			}
		}
	}
}
