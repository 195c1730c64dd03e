/*
 * Entity module on each trash piece that turns a pin action or a trash-collecting job into a
 * collection through the TrashManager that created it.
 */
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Util;

namespace GalsaNia.Quatatia.Modules.Trash
{
	public class TrashModule : IGameEntityModule, IJobProvider, IPinActionHandler
	{
		public GameEntity Owner { get; set; }
		/// <summary>
		/// Counts instances that have not been finalized yet; it drops only when the garbage
		/// collector runs the finalizer, not when the entity is removed.
		/// </summary>
		public static int InstanceCount;

		public static string WASTE_PIN = "dispose_waste";
		
		private TrashManager trashManager;

		public TrashModule(TrashManager trashManager)
		{
			this.trashManager = trashManager;
			InstanceCount++;
		}
        ~TrashModule()
        {
            InstanceCount--;
        }

        #region IPinActionHandler implementation
		public void CommitPinAction (string pinName)
		{
			if (pinName == WASTE_PIN) {
				CollectWaste();
			}
		}
		#endregion

        #region IJobProvider
		/// <summary>
		/// Returns the unit step from directionFrom toward the nearest occupied cell, each axis
		/// reduced to -1, 0 or 1; from (3,5) toward (5,5) this gives (1,0).
		/// </summary>
		public Cell GetJobDirection(Cell directionFrom)
		{
            Cell occupiedCell = Owner.Spatial.OccupiedCells.GetClosest(directionFrom);

            int dirX = occupiedCell.X - directionFrom.X;
            int dirY = occupiedCell.Y - directionFrom.Y;

            if (dirX != 0)
            {
                dirX = dirX<0?-1:1;
            }
            if (dirY != 0)
            {
                dirY = dirY<0?-1:1;
            }
            return Cell.GetCell(dirX, dirY);
		}

		/// <summary>
		/// Reports no job until an owner is attached, and otherwise only the trash-collecting job.
		/// </summary>
		public bool HasJob(JobType jobType)
		{
			if (Owner == null) 
			{
				return false;
			}

			if (jobType == JobType.TrashCollecting) 
			{
				return true;
			}

			return false;
		}

		public void DoJob(JobType jobType)
		{
			if (jobType == JobType.TrashCollecting)
			{
				CollectWaste();
			}
		}
        #endregion

		/// <summary>
		/// Hides the pin with a collect-trash effect when a PinModule exists, or only logs
		/// otherwise; in both cases the manager collects the owner.
		/// </summary>
		private void CollectWaste()
		{
			if (!Owner.HasModule<PinModule>())
			{
				Logger.Log("[Pin] Trash has no PinModule on colectWaste");
			}
			else
			{
				Owner.GetModule<PinModule>().HidePin(
                    WASTE_PIN,
					new EffectConfig()
			            {
				            EffectType = EffectType.CollectTrash
			            }
				);
			}

			trashManager.CollectWaste(Owner);
		}
	}
}
