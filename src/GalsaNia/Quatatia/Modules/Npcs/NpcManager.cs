/*
 * Sends NPC add, use and remove actions to the server through the immediate execution batch,
 * naming itself as the target, and handles the results in ActionDone. Using an NPC is a round
 * trip: Trigger queues the entity in usedNpcs and sends the action. The matching result later
 * shows rewards on that entity and broadcasts its new cooldown as an NpcMessage. An addNpc result
 * creates the entity from the returned card and fills it with the returned NPC data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsania.Quatatia.WebServices;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Npcs
{
	public class NpcManager : InitializableService, ISimulationListener, IExecutionBatchTarget
	{
		private readonly ExecutionBatchManager executionBatchManager;

		private readonly IMessageBus messageBus;

		/// <summary>
		/// Entities whose use action is pending, oldest first; results are matched against this
		/// list in the order they arrive.
		/// </summary>
		private LinkedList<GameEntity> usedNpcs;

		public NpcManager(IMessageBus messageBus)
			: base(messageBus)
		{
			executionBatchManager = ServiceLocator.Instance.GetService<ExecutionBatchManager>();

			this.messageBus = messageBus;

			usedNpcs = new LinkedList<GameEntity>();
		}

		public void ActionDone(ExecutionBatchResult result)
		{
			// XP granted by any action is shown at cell (0, 0), whichever action produced it.
			if (result.granted_xp != null && result.granted_xp.XpGranted != 0)
			{
				messageBus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
				                   {
					                   GameCell = Cell.GetCell(0, 0),
					                   Amount = result.granted_xp.XpGranted
				                   });
			}
			
			switch (result.action)
			{
				case "addNpc":
					GameEntity gameEntity =
						ServiceLocator.Instance.GetService<IFactoryManager>().CreateNewEntityFromCard(result.card);
					gameEntity.GetModule<NpcDataProvider>().SetData(result.npc);
					break;
				case "useNpc":
					// A failed use is not passed to this target, so its entity is still queued
					// ahead of the one this result is for; such entries are dropped.
					while (usedNpcs.First.Value.GetModule<NpcDataProvider>().Data.id != result.npc.id)
					{
						usedNpcs.RemoveFirst();
					}

					if (result.success)
					{
						// Rewards come as an array of objects with a type and a value. For
						// example, [{type: xp, value: 5}] becomes the entry xp → 5, and
						// OnShowReward then shows a gain of 5 XP.
						JToken[] rewards = result.rewards["rewards"].ToArray();
						Dictionary<string, object> dic = new Dictionary<string, object>();
						
						for (int i = 0; i < rewards.Length; i++)
						{
							JToken token = rewards[i];
							// Dictionary.Add throws if two rewards share a type.
							dic.Add(token["type"].ToString(), token["value"]);
						}
						
						usedNpcs.First.Value.GetModule<NpcDataProvider>().OnShowReward(dic);
					}

					// The matched entity is removed from the list whether or not the use
					// succeeded.
					usedNpcs.RemoveFirst();
						
					// Every NpcDataProvider receives this message, and only the one whose id
					// matches takes the new cooldown.
					messageBus.Publish(new NpcMessage(this, result.npc.cooldown_expires_delta, result.npc.id));
					
					break;
			}
		}

		public void ActionFailed(ExecutionBatchResult result)
		{
		}

		public void AdvanceSimulation(ParkState state)
		{
			throw new NotImplementedException();
		}

		public GameEntity GetEntity()
		{
			return new GameEntity();
		}

		public void Remove(VONpc npc)
		{
			Dictionary<string, object> arguments = new Dictionary<string, object>
			                                       {
				                                       { "action", "removeNpc" },
				                                       { "id", npc.id }
			                                       };

			// Queued with this manager as the target, so the server's result comes back to
			// ActionDone or ActionFailed.
			executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, 0, 0, arguments);
		}

		public void Spawn(ICard card)
		{
			Dictionary<string, object> arguments = new Dictionary<string, object>
			                                       {
				                                       { "action", "addNpc" },
				                                       { "card_id", card.Id }
			                                       };

			executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, 0, 0, arguments);
		}

		public void Trigger(GameEntity entity)
		{
			if (entity.HasModule<NpcDataProvider>())
			{
				// The entity is queued before its action is sent, so it is already in usedNpcs
				// when the result arrives.
				usedNpcs.AddLast(entity);

				VONpc npc = entity.GetModule<NpcDataProvider>().Data;
				Dictionary<string, object> arguments = new Dictionary<string, object>
				                                       {
					                                       { "action", "useNpc" },
					                                       { "id", npc.id }
				                                       };

				executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, 0, 0, arguments);
			}
		}

		public void UpdateSimulation()
		{
			throw new NotImplementedException();
		}

		protected override void DeInitializeSelf()
		{
		}

		protected override void InitializeSelf()
		{
		}
	}
}
