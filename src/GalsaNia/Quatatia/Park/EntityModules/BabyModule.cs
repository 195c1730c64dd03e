/*
 * Watches a baby animal's adult date and, once it has passed, turns the baby into its adult form.
 * Each simulation update compares AdultDate with local time and queues one babyGrown server
 * action, and the _growUpPending flag keeps later ticks from queuing another. When the server
 * confirms, a popup is shown and the entity is swapped for a new one built from the parent
 * template. When the server reports failure, the flag is cleared and the server data is applied,
 * so a later tick can retry.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Park.EntityModules
{
	public class BabyModule : IGameEntityModule, ISimulationListener, IExecutionBatchTarget
	{
		private IBabyData _data;
		private ExecutionBatchManager _batchManager;
		private IMessageBus _messageBus;
		/// <summary>
		/// Set when babyGrown is queued and cleared only by ActionFailed. After a success the
		/// owning entity has been replaced.
		/// </summary>
		private bool _growUpPending;

		public static int InstanceCount = 0;

		public BabyModule(IBabyData data, GameEntity entity, IMessageBus messageBus, ExecutionBatchManager batchManager)
		{
			_data = data;
			_batchManager = batchManager;
			_messageBus = messageBus;

			Owner = entity;
			BabyModule.InstanceCount++;
		}

		public GameEntity GetEntity()
		{
			return this.Owner;
		}

		public GameEntity Owner { get; set; }
		
		public IBabyData Data
		{
			get {
				return _data;
			}
			set {
				_data = value;
			}
		}

		~BabyModule()
		{
			InstanceCount--;
		}
		
		public void AdvanceSimulation(GalsaNia.Quatatia.Park.Simulation.ParkState state)
		{
			// ignored
		}

		public void UpdateSimulation()
		{
			var now = DateTime.Now;
			if (!_growUpPending && _data.AdultDate != null && _data.AdultDate < now)
			{
				// Runs on every simulation tick after AdultDate until the entity is replaced; only
				// one babyGrown action is queued while a request is pending.
				_growUpPending = true;
				GrowUp();
			}
		}

		public bool IsGrownUp()
		{
			// Same date test as UpdateSimulation, without the pending flag.
			return _data.AdultDate != null && _data.AdultDate < DateTime.Now;
		}

		private void GrowUp()
		{
			var actionArgs = new System.Collections.Generic.Dictionary<string, object>();
			actionArgs.Add("action", "babyGrown");
			actionArgs.Add("id", _data.id);

			// The action is queued at the baby's stored cell with this module as its target, so
			// the batch result arrives at ActionDone or ActionFailed.
			_batchManager.ImmediateBatch.AddBatchActionForEntity(this, _data.cell_x, _data.cell_y, actionArgs);
		}

		public void ActionDone(ExecutionBatchResult result)
		{
			var animalData = Owner.GetModule<IGameEntityDataProvider>();
			var animalCard = ServiceLocator.Instance.GetService<ICardManager>().GetCard(animalData.CardId);
			_messageBus.Publish(new ShowPopupMessage(this, typeof(StandardNotification), new NotificationButton[] {
				new NotificationButton("OK", null)
				}, new StandardNotificationData()
				{ 
					Content = Loca.Get("notification_baby_grown_text", new string[]{"animal", Loca.Get(animalCard.name + "_name")}),
					Title = Loca.Get("notification_baby_grown_title"),
					Card = animalCard
				}
			));
			
			// The popup is published first, while Owner is still the baby whose card name it
			// shows.
			ReplaceEntity(Owner, result.data);
		}
		
		/// <summary>
		/// Builds the adult from the ParentID template, applies the server data and moves it to the
		/// baby's position. Copying EnclosureEntity registers the new entity with the container.
		/// Only then is the old entity removed and the new one added. A provider that is not an
		/// AnimalDataProvider causes no change.
		/// </summary>
		private void ReplaceEntity(GameEntity entity, JToken data)
		{
			var dataProvider = entity.GetModule<IGameEntityDataProvider>();
			var factory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<AnimalFactory>() as IQuataTiaEntityFactory;
			if (dataProvider is AnimalDataProvider)
			{
				var newEntity = factory.CreateNewEntityByTemplateId((dataProvider as AnimalDataProvider).ParentID.Value);
				newEntity.GetModule<IGameEntityDataProvider>().UpdateData(data);
				newEntity.Spatial.MoveTo(entity.Spatial.X, entity.Spatial.Y);
				newEntity.GetModule<AnimalDataProvider>().EnclosureEntity = (dataProvider as AnimalDataProvider).EnclosureEntity;
				var manager = entity.EntityManager;
			
				manager.RemoveEntity(entity);
				manager.AddEntity(newEntity);
			}
		}

		public void ActionFailed(ExecutionBatchResult result)
		{
			// Clearing the flag lets the next tick queue the action again, using the data the
			// server returned.
			_growUpPending = false;
			Owner.GetModule<IGameEntityDataProvider>().UpdateData(result.data);
		}
	}
}
