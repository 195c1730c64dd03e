/*
 * Computes task progress by counting what currently exists in the park. Each class takes its
 * filter in the constructor. On every CalcProgress call it scans the entity manager's current
 * animals, enclosures, buildings or decorations and returns a count as a float. The plain variants
 * count matching entities, and HaveAnimalsInEnclosureProgress returns the largest group held in
 * one enclosure. The BuildNew variants count distinct card ids, with BuildNewAnimalProgress
 * crediting offspring to their parent's card.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Utils;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Cards;


namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
    [System.Serializable]
    public class BuildAnimalProgress : ITaskProgress
	{
		private IEntityManager _entityManager;
		private int _enclosureTypes;
		
		public BuildAnimalProgress(IEntityManager entityManager, int enclosureTypes)
		{
			_entityManager = entityManager;
			_enclosureTypes = enclosureTypes;
		}

		public float CalcProgress()
		{
			int counter = 0;
			var animals = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
			foreach(var animal in animals)
			{
				AnimalDataProvider data = animal.GetModule<AnimalDataProvider>();
				// Enclosure types are bit flags, and an animal counts if any bit overlaps.
				// Example: mask 6 (values 2 and 4) with allowed 4 gives 4 & 6 = 4 > 0, so it is
				// counted; allowed 1 gives 0, so it is skipped.
				if (data != null && ((long)data.AllowedEnclosureTypes & _enclosureTypes) > 0)
				{
					counter++;
				}
			}
			
			return counter;
		}
	}
    [System.Serializable]
	public class HaveAnimalsInEnclosureProgress : ITaskProgress
	{
		private IEntityManager _entityManager;
		private string _speciesType;
		
		public HaveAnimalsInEnclosureProgress(IEntityManager entityManager, string speciesType)
		{
			_entityManager = entityManager;
			_speciesType = speciesType;
		}

		public float CalcProgress()
		{
			int counter = 0;
			var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
			foreach(var enclosure in enclosures)
			{
				EnclosureContainerModule data = enclosure.GetModule<EnclosureContainerModule>();
				// Only enclosures whose animal type string equals the species are considered.
				if (data != null && _speciesType.Equals(data.GetAnimalType()))
				{
					int animalCounter = 0;
					var animals = data.ContainedUnits;
					foreach(var animal in animals)
					{
						AnimalDataProvider animalData =  animal.GetModule<AnimalDataProvider>();
						if(animalData != null)
						{
							// Contained units without an AnimalDataProvider are not counted as
							// animals.
							animalCounter++;
						}
					}

					// Keeps the largest single group rather than a total: enclosures holding 3 and
					// 5 animals give 5.
					counter = System.Math.Max(counter, animalCounter);

				}
			}

			return counter;
		}
	}
	
    [System.Serializable]
	public class BuildEnclosureProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		protected int _enclosureTypes;
		
		public BuildEnclosureProgress(IEntityManager entityManager, int enclosureTypes)
		{
			_entityManager = entityManager;
			_enclosureTypes = enclosureTypes;
		}
		
		public float CalcProgress()
		{
			int counter = 0;
			var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
			foreach(var enclosure in enclosures)
			{
				EnclosureDataProvider data = enclosure.GetModule<EnclosureDataProvider>();
				// Same any-bit overlap rule as BuildAnimalProgress, applied to the enclosure's own
				// type flags.
				if (data != null && ((long)data.EnclosureTypes & _enclosureTypes) > 0)
				{
					counter++;
				}
			}
			
			return counter;
		}
	}
	
    [System.Serializable]
	public abstract class BuildNewAnimalProgress
	{
		protected Park.Factories.IQuataTiaEntityFactory _animalFactory;
			
		public BuildNewAnimalProgress(IFactoryManager factoryManager)
		{
			// Card ids of parent animals are resolved through this factory's templates.
			_animalFactory = factoryManager.GetFactory<Park.Factories.AnimalFactory>();
		}		
		
		/// <summary>
		/// Return card ID for the given animal. Resolves animals level by parent ID if possible.
		/// </summary>
		/// <returns>The animal card ID.</returns>
		/// <param name="data">Data.</param>
		protected int GetAnimalCardId(AnimalDataProvider data)
		{
			int cardId;
			// An animal with a parent is credited to its parent's card, so offspring never add a
			// new card id. This relies on ParentID having a value whenever HasParent is true.
			if(data.HasParent)
			{
				cardId = _animalFactory.GetTemplate(data.ParentID.Value).card_id;
			}
			else
			{
				cardId = data.CardId;
			}
			
			return cardId;
		}
	}
	
    [System.Serializable]
    public class BuildNewAnimalByCategoryProgress : BuildNewAnimalProgress, ITaskProgress
	{
		private int _enclosureTypes;
		private IEntityManager _entityManager;
		
		public BuildNewAnimalByCategoryProgress(IFactoryManager factoryManager, IEntityManager entityManager, int enclosureTypes) : base(factoryManager)
		{
			_enclosureTypes = enclosureTypes;
			_entityManager = entityManager;
		}
		

		public float CalcProgress()
		{
			// Returns 0 without scanning when there is no entity manager or no animal collection.
			if(_entityManager == null) return 0;

			var animals = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
			List<int> counter = new List<int>();

			if( animals == null )
			{
				return 0;
			}

			// Null entities are skipped, and every AnimalDataProvider module of an entity is
			// visited.
			foreach( AnimalDataProvider data in animals.Where(a => a != null).SelectMany( a => a.GetModules<AnimalDataProvider>() ) )
			{
				if(data == null)
					continue;

				var animalData = data;
				int cardId = GetAnimalCardId(animalData);
				// Skips animals with no positive card id, cards already counted, and animals not
				// placed in an enclosure. The enclosure's flags, not the animal's, decide the
				// match.
				if(cardId <= 0 || counter.Contains(cardId) || animalData.EnclosureEntity == null)
					continue;

				var enclosure = animalData.EnclosureEntity.GetModule<EnclosureDataProvider>();
				if (enclosure != null && ((long)enclosure.EnclosureTypes & _enclosureTypes) > 0)
				{
					counter.Add(cardId);
				}
			}
			
			// The result is the number of distinct cards: three animals sharing one card in a
			// matching enclosure add 1.
			return counter.Count;
		}
	}
	
    [System.Serializable]
	public class BuildNewAnimalByRarityProgress : BuildNewAnimalProgress, ITaskProgress
	{
		private CardRarity _rarity;
		private ICardManager _cards;
		private IEntityManager _entityManager;
		
		public BuildNewAnimalByRarityProgress(IFactoryManager factoryManager, IEntityManager entityManager, ICardManager cards, CardRarity rarity) : base(factoryManager)
		{
			_cards = cards;
			_rarity = rarity;
			_entityManager = entityManager;
		}
		
		public float CalcProgress()
		{
			var animals = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
			List<int> counter = new List<int>();
			foreach(var animal in animals)
			{
				AnimalDataProvider data = animal.GetModule<AnimalDataProvider>();
				int cardId = GetAnimalCardId(data);
				
				if(cardId <= 0)
					continue;
					
				if(counter.Contains(cardId))
					continue;
				
				// Rarity is read from the animal's own CardId, while deduplication uses the
				// resolved card id from GetAnimalCardId.
				ICard card = _cards.GetCard(data.CardId);
				
				if(card != null)
				{
					CardRarity? rarity = card.rarity;
					// A card without a rarity never matches.
					if(rarity == _rarity && rarity.HasValue)
					{
						counter.Add(cardId);
					}
				}
			}
			
			return counter.Count;
		}
	}
	
    [System.Serializable]
	public class BuildNewBuildingProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		private BuildingType _buildingType;
		
		public BuildNewBuildingProgress(IEntityManager entityManager, BuildingType buildingType)
		{
			_entityManager = entityManager;
			_buildingType = buildingType;
		}
		
		public float CalcProgress()
		{
			var counter = new List<int>();
			var buildings = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
			foreach(var building in buildings)
			{
				BuildingDataProvider data = building.GetModule<BuildingDataProvider>();
				// Counts each building card once, however many copies of it are placed.
				if (data != null && _buildingType == data.BuildingType && !counter.Contains(data.CardId))
				{
					counter.Add(data.CardId);
				}
			}
			
			return counter.Count;
		}
	}
	
    [System.Serializable]
	public class BuildNewDecorationProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		private DecorationType _decorationType;
		
		public BuildNewDecorationProgress(IEntityManager entityManager, DecorationType decorationType)
		{
			_entityManager = entityManager;
			_decorationType = decorationType;
		}
		
		public float CalcProgress()
		{
			var counter = new List<int>();
			var decorations = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);
			foreach(var decoration in decorations)
			{
				DecorationDataProvider data = decoration.GetModule<DecorationDataProvider>();
				// Same distinct-card rule as for buildings, filtered by decoration type.
				if (data != null && _decorationType == data.DecorationType && !counter.Contains(data.CardId))
				{
					counter.Add(data.CardId);
				}
			}
			
			return counter.Count;
		}
	}
	
    [System.Serializable]
	public class BuildNewEnclosureByCategoryProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		protected int _enclosureTypes;
		
		public BuildNewEnclosureByCategoryProgress(IEntityManager entityManager, int enclosureTypes)
		{
			_entityManager = entityManager;
			_enclosureTypes = enclosureTypes;
		}
		
		public float CalcProgress()
		{
			var counter = new List<int>();
			var enclosures = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
			foreach(var enclosure in enclosures)
			{
				EnclosureDataProvider data = enclosure.GetModule<EnclosureDataProvider>();
				// Combines the any-bit enclosure flag test with one count per enclosure card id.
				if (data != null && ((long)data.EnclosureTypes & _enclosureTypes) > 0 && !counter.Contains(data.CardId))
				{
					counter.Add(data.CardId);
				}
			}
			
			return counter.Count;
		}
	}
}
