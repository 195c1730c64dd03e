/*
 * Stroll behaviour that a one-shot animation request from its data provider can interrupt.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Park;

public class NpcBehaviour : StrollBehaviour {
	private readonly NpcDataProvider dataProvider;

	public NpcBehaviour(PathNetwork pathNetwork, NpcDataProvider provider)
		:base(pathNetwork) {
		this.dataProvider = provider;
	}

	public override void FillQueue (Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
	{
		// Ani works as a one-shot command. Both handled cases visit the current cell, pick a next
		// cell, record the current cell as _lastCell and clear Ani, so the next call strolls
		// again. "idle" queues its animation at the chosen next cell. "special" queues it at the
		// current cell, but only when a next cell exists. Any other value falls through to normal
		// strolling.
		switch (dataProvider.Ani) {
			case "idle":
				var firstCell1 = Owner.Spatial.Cell;
				_pathNetwork.VisitCell(firstCell1, Owner);
				var nextCell1 = SelectCell(firstCell1, _lastCell, Owner);
				if (nextCell1 != null) {
					AnimationJobs.Enqueue(new SpecialAnimationJob("idle", nextCell1));
				}
				_lastCell = firstCell1;
				dataProvider.Ani = string.Empty;
				break;
			case "special":
				var firstCell2 = Owner.Spatial.Cell;
				_pathNetwork.VisitCell(firstCell2, Owner);
				var nextCell2 = SelectCell(firstCell2, _lastCell, Owner);
				if (nextCell2 != null) {
					AnimationJobs.Enqueue(new SpecialAnimationJob("special", firstCell2));
				}
				_lastCell = firstCell2;
				dataProvider.Ani = string.Empty;
				break;
			default:
				base.FillQueue(AnimationJobs, Owner, dtime);
				break;
		}
	}
}
