/*
 * Keeps an enclosure's server record and its cell shape in step, and builds the enclosure's
 * context menu. The cell layout is packed to bytes from the owner's LocalCells and sent as
 * game_object_data on create, on update and on extension. On construction, any stored bytes are
 * unpacked to reset the owner's spatial shape. The attachment count comes from how many cells were
 * added beyond the size at construction. Animal-keeping job queries go to the AnimalDataProvider
 * of each contained unit. The menu buttons publish Navigate messages that open the shop filtered
 * to the enclosure card's category, or popups built from tooltip text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park
{
	public class EnclosureDataProvider : ParkObjectDataProvider<VOEnclosureTemplate, VOEnclosure>, IJobProvider,  IContextMenuButtonProvider
	{
		/// <summary>
		/// Incremented by each constructor and decremented by the finalizer.
		/// </summary>
		public static int InstanceCount = 0;
		private int _originalCellCount;
		private IMessageBus _bus;
		
		private ICardManager _cards;
		private EnclosureFactory _enclosureFactory;
		private EnclosureObjectFactory _enclosureObjectFactory;
		private IStatistics _statistics;

		public EnclosureDataProvider(GameEntity owner, VOEnclosureTemplate template, VOEnclosure enclosure, ExecutionBatchManager executionBatchManager, EnclosureFactory enclosureFactory) :
			base(owner, template, enclosure, GameEntityTypeZoo.ENCLOSURES, executionBatchManager)
		{
			removalAction = "removeEnclosure";
			updateAction = "updateEnclosure";
			createAction = "createEnclosure";

			// Captured before Deserialize reshapes the owner, so it holds the cell count the
			// entity was created with, not the count in the stored shape.
			_originalCellCount = owner.Spatial.LocalCells.Count;

			// When stored shape bytes are present they replace the current shape; otherwise the
			// owner keeps the cells it was created with.
			if (enclosure.game_object_data != null)
			{
				Deserialize(enclosure.game_object_data);
			}
			
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_cards = ServiceLocator.Instance.GetService<ICardManager>();
			_enclosureObjectFactory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<EnclosureObjectFactory>();
			_enclosureFactory = enclosureFactory;
			_statistics = ServiceLocator.Instance.GetService<IStatistics>();

			InstanceCount++;
		}
		
		~EnclosureDataProvider ()
		{
			 InstanceCount--;
		}
		
		/// <summary>
		/// Update requests carry the current packed shape and attachement_count on top of the base
		/// fields.
		/// </summary>
		protected override void AddUpdateData(Dictionary<string, object> list)
		{
			base.AddUpdateData(list);
			
			list.Add("game_object_data", Serialize());
			list.Add("attachement_count", data.attachement_count);
		}

		/// <summary>
		/// Removal adds only attachement_count, not the shape bytes.
		/// </summary>
		protected override void AddRemovalData(Dictionary<string, object> list)
		{
			base.AddRemovalData(list);
			list.Add("attachement_count", data.attachement_count);
		}

		protected override void AddCreationData(Dictionary<string, object> list)
		{
			base.AddCreationData(list);
			list.Add("game_object_data", Serialize());
		}

		/// <summary>
		/// Disposing the BinaryWriter closes the MemoryStream, but ToArray still works on a closed
		/// MemoryStream, so the bytes are read after the writer has flushed.
		/// </summary>
		private byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					Owner.Spatial.LocalCells.Serialize(writer);
				}

				return stream.ToArray();
			}
		}

		/// <summary>
		/// Here data is the byte-array parameter, not the value-object field; the owner is reset at
		/// its current X/Y with the decoded shape.
		/// </summary>
		private void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					// The zero-sized set only serves as a target; its contents come from the
					// reader.
					var cellSet = new CellSet(0, 0, 0, 0);
					cellSet.Deserialize(reader);
					Owner.Spatial.Reset(Owner.Spatial.X, Owner.Spatial.Y, cellSet);
				}
			}
		}

		/// <summary>
		/// Counts the BorderModule's inner cells, not the owner's full cell set.
		/// </summary>
		public int Size
		{
			get
			{
				return Owner.GetModule<BorderModule>().InnerCells.Count;
			}
		}

		public uint EnclosureTypes
		{
			get { return template.enclosure_types; }
		}

		/// <summary>
		/// Same unit-step rule as for decorations: from (4,4) toward a closest cell at (1,9), the
		/// result is Cell (-1,1).
		/// </summary>
		public Cell GetJobDirection(Cell directionFrom)
		{
			Cell closestCell = Owner.Spatial.OccupiedCells.GetClosest(directionFrom);
			int tx = closestCell.X - directionFrom.X;
			int ty = closestCell.Y - directionFrom.Y;
			if (tx != 0) tx = tx < 0 ? -1 : 1;
			if (ty != 0) ty = ty < 0 ? -1 : 1;
			return (Cell.GetCell(tx, ty));
		}

		/// <summary>
		/// AnimalKeeping is true if any contained animal reports that job; an empty enclosure falls
		/// through to false. Enclosures is true every time, and every other job type gives false.
		/// </summary>
		public bool HasJob(JobType jobType)
		{
			if (Owner == null)
			{
				return false;
			}
			

			if (JobType.AnimalKeeping == jobType)
			{
				var containerModule = Owner.GetModule<EnclosureContainerModule>();
				var animals = containerModule
					.ContainedUnits
					.Select( containedUnit => containedUnit.GetModule<AnimalDataProvider>());
				
				foreach (var animal in animals)
				{
					if (animal != null)
					{
						if (animal.HasJob(jobType))
						{
							return true;
						}
					}
				}
				
			}

			if (JobType.Enclosures == jobType)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only the first contained animal that has the job does it, so each call handles at most
		/// one animal.
		/// </summary>
		public void DoJob(JobType jobType)
		{
			var containerModule = Owner.GetModule<EnclosureContainerModule>();
			var animals = containerModule
				.ContainedUnits
				.Select( containedUnit => containedUnit.GetModule<AnimalDataProvider>());
				
			foreach (var animal in animals)
			{
				if (animal != null)
				{
					if (animal.HasJob(jobType))
					{
						animal.DoJob(jobType);
						return;
					}
				}
			}

		}

		/// <summary>
		/// Queues createEnclosureAttachement on the immediate batch with the extended shape and the
		/// new attachment count, anchored at the owner's cell, and passes the placement mode
		/// through.
		/// </summary>
		public void CommitEnclosureExtension (int prototypeId, IPlacementInputMode placement)
		{
			var parms = new Dictionary<string, object> {
				{"action", "createEnclosureAttachement"},
				{"prototype_id", prototypeId},
				{"enclosure_id", this.Id},
				{"game_object_data", this.Serialize()},
				{"attachement_count", GetAttachmentCount()},
			};

			_executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, 
				Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y, parms, placement);
		}

		/// <summary>
		/// Attachments are counted as blocks of 16 cells beyond the original size. With 64 cells at
		/// construction and 96 now, (96-64)/16 = 2; integer division drops partial blocks.
		/// </summary>
		private int GetAttachmentCount()
		{
			return (Owner.Spatial.LocalCells.Count - _originalCellCount) / 16;
		}

		public override void ActionDone (Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult result)
		{

			base.ActionDone(result);

			// On a confirmed extension, the statistic rises by one, and a running breeding has its
			// pin flagged for repositioning because the shape changed.
			if (result.action == "createEnclosureAttachement" && result.success)
			{

				_statistics.IncrementStat("enclosure_extensions", 1);

				var breedingModule = Owner.GetModule<EnclosureBreedingModule>();
				
				if (breedingModule.CurrentBreeding != null)
				{
					breedingModule.UpdatePinPosition = true;
				}
			}
		}
		
		/// <summary>
		/// Lazily yields the objects and expand buttons every time, then one insert-animal button.
		/// That button is enabled only when a grown animal exists and the container can host it;
		/// the disabled variant also passes OnAddAnimalClicked.
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			yield return new ContextMenuButtonConfig(
				String.Empty,
				"b_objects_n",
				OnInsertObject,
				true,
				Loca.Get("tt_context_menu_enclosure_objects"));

			yield return new ContextMenuButtonConfig(
				String.Empty,
				"b_enclosures_upgrade_n",
				OnExpand,
				true,
				Loca.Get("tt_context_menu_enclosure_extend"));


			var containerModule = Owner.GetModule<EnclosureContainerModule>();
			var animal = containerModule.GetAnyGrownAnimal();
			if (animal != null && containerModule.CanHost(animal.Owner))
			{
				yield return new ContextMenuButtonConfig(
					String.Empty,
					"b_insert_animal_n",
					OnInsertAnimal,
					true,
					Loca.Get("tt_context_menu_enclosure_insert_animal"));
			}
			else
			{
				yield return new ContextMenuButtonConfig(
					String.Empty,
					"b_insert_animal_n",
					OnInsertAnimal,
					false,
					Loca.Get("tt_context_menu_enclosure_insert_animal_disabled"),
					true, -1, OnAddAnimalClicked);
			}
			
			
		}

		private void OnInsertObject(ContextMenuButton button)
		{
			var enclosureCard =_cards.GetCard(_template.card_id);
			
			// Preselects the enclosure's drinking-object card when a template exists, and 0
			// otherwise.
			var foodTemplate = _enclosureObjectFactory.GetTemplateByEnclosure(this, EnclosureObjectType.DRINKING);

			_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
				new ShopWindowAction
				{
					Filter = new CardFilter(CardType.Enclosure | CardType.Enclosure_Object, enclosureCard.category),
					CardId = foodTemplate != null? foodTemplate.card_id : 0,
				})); 
		}

		private void OnExpand(ContextMenuButton button)
		{
			
			var enclosureCard =_cards.GetCard(_template.card_id);
			
			// Preselects an attachment card for this enclosure, or 0 when there is no template.
			var attachmentTemplate = _enclosureFactory.GetAttachmentTemplate(this);

			_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
				new ShopWindowAction
				{
					Filter = new CardFilter(CardType.Enclosure | CardType.Enclosure_Attachment, enclosureCard.category),
					CardId = attachmentTemplate != null ? attachmentTemplate.card_id : 0,
				})); 
		}

		private void OnInsertAnimal( ContextMenuButton button )
		{
			var enclosureCard = _cards.GetCard(_template.card_id);
			var containerModule = Owner.GetModule<EnclosureContainerModule>();
			var animal = containerModule.GetAnyGrownAnimal();

			// Stays 0 when no grown animal is found.
			var selectedCardId = 0;
			if (animal != null)
			{
				selectedCardId = animal.CardId;
			}
			_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
			 new ShopWindowAction
			 {
				Filter = new CardFilter(CardType.Animal, enclosureCard.category),
				CardId = selectedCardId,
			 })); 
		}

		/// <summary>
		/// Remove is disabled only while a breeding runs. Its tooltip key gets _disabled_breeding
		/// in that case, else _disabled_baby if a baby is contained, else no suffix. With a baby
		/// and no breeding, the key is tt_context_menu_enclosure_inventory_disabled_baby and the
		/// button stays enabled.
		/// </summary>
		public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
		{
			var buttonConfigs = new List<ContextMenuBaseButtonConfig>();

			var hasBreeding = (Owner.GetModule<EnclosureBreedingModule>().CurrentBreeding != null);
			// True when any contained unit has a gender provider that reports a baby.
			var isBaby = Owner
				.GetModule<EnclosureContainerModule>()
				.ContainedUnits
				.FirstOrDefault(ent => ent.GetModule<IContextMenuGenderProvider>() != null
				                    && ent.GetModule<IContextMenuGenderProvider>().IsBaby()) != null;
			
			var tooltipTexts = "enclosure";
			
			buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove, "tt_context_menu_" + tooltipTexts + "_inventory" + (hasBreeding ? "_disabled_breeding" : isBaby ? "_disabled_baby" : string.Empty), !hasBreeding, OnRemoveBreedingClicked));

			buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move, "tt_context_menu_" + tooltipTexts + "_move"));

			buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip, "tt_context_menu_" + tooltipTexts + "_flip"));
			
			return buttonConfigs;
		}
		
		private void OnRemoveBreedingClicked(ContextMenuButton b)
		{
			// The tooltip is split at the "$extend:" marker: "A$extend:B" becomes "A#B", giving
			// title A and content B. Without the marker, both title and content use the whole
			// text.
			var rawString = b.ToolTip.Text.Replace("$extend:", "#");
			var split = rawString.Split('#');

			_bus.Publish(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, 
				new GalsaNia.Quatatia.Modules.Notifications.NotificationConfig(
				typeof(GalsaNia.Quatatia.Modules.Notifications.StandardNotification), 
					new GalsaNia.Quatatia.Modules.Notifications.NotificationButton[] {
						new GalsaNia.Quatatia.Modules.Notifications.NotificationButton(Loca.Get("alert_button_ok"),null)
					},
					new GalsaNia.Quatatia.Modules.Notifications.StandardNotificationData() {
						Title = split[0],
						Content = split.Length > 1 ? split[1] : split[0],
						Icon = "breeding_fodder"
					}
				)));
		}
		
		/// <summary>
		/// Uses the same title and content split as OnRemoveBreedingClicked, shown with the error
		/// icon.
		/// </summary>
		private void OnAddAnimalClicked(ContextMenuButton b)
		{
			var rawString = b.ToolTip.Text.Replace("$extend:", "#");
			var split = rawString.Split('#');
			
			_bus.Publish(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, 
				new GalsaNia.Quatatia.Modules.Notifications.NotificationConfig(
				typeof(GalsaNia.Quatatia.Modules.Notifications.StandardNotification), 
					new GalsaNia.Quatatia.Modules.Notifications.NotificationButton[] {
						new GalsaNia.Quatatia.Modules.Notifications.NotificationButton(Loca.Get("alert_button_ok"),null)
					},
					new GalsaNia.Quatatia.Modules.Notifications.StandardNotificationData() {
						Title = split[0],
						Content = split.Length > 1 ? split[1] : split[0],
						Icon = "error"
					}
				)));
		}
	}
}
