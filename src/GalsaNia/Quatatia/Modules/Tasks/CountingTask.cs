using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	/// <summary>
	/// A task which evaluates its progress periodically after certain events. This 
	/// is due to the fact that only a few Tasks need to be evaluated after an increase
	/// in value. Others like (All cards used), often need to be evaluated after any change.
	/// </summary>
	public class CountingTask : Task
	{
		private ITaskProgress _progressor;

		public CountingTask (float target, float startCount, float startProgress, ITaskProgress progressor) : base (target, startCount, startProgress)
		{
			_progressor = progressor;
		}
		
		/// <summary>
		/// Progress is recalculated from the current game state, not incremented, so it can also
		/// stay the same.
		/// </summary>
		protected override float Evaluate()
		{
			return _progressor.CalcProgress();
		}
	}
}
