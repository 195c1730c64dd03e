/*
 * Triggers that fire when a built or moved park entity meets a criterion. Most derive from
 * BuildTaskTrigger, whose CheckTrigger rejects a null card, a card of the wrong type, and a build
 * without XP when XP is required. Each subclass calls that check first and then inspects the
 * entity's data module for its own criterion. BuildCardTaskTrigger matches only on card id and
 * subscribes by itself. The two category-based animal triggers skip the base check so that Baby
 * cards can pass too.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    /// <summary>
    /// Derives directly from BaseTaskTrigger, so it listens only to built messages, not moves, and
    /// has no XP-only option.
    /// </summary>
    public class BuildCardTaskTrigger : BaseTaskTrigger
    {
        private int _cardId;

        public BuildCardTaskTrigger(IMessageBus messageBus, int cardId)
        {
            _cardId = cardId;

            AddSubscription(messageBus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
        }

        private void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            if (CheckTrigger(msg.GameEntity, msg.Card, msg.XpGained))
            {
                Trigger();
            }
        }

        /// <summary>
        /// True only for a non-null card whose Id equals _cardId; the xpGained argument plays no
        /// part.
        /// </summary>
        protected virtual bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (card == null || card.Id != _cardId)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// The category is a bitmask compared against the animal's allowed enclosure types.
    /// </summary>
    public class BuildAnimalTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildAnimalTaskTrigger(IMessageBus messageBus, int category) : base(messageBus, CardType.Animal)
        {
            _cardCategory = category;
        }

        /// <summary>
        /// Does not call the base check, so a Baby card passes as well as an Animal card. The
        /// constructor leaves atXpGainOnly at its false default, so the first test here never
        /// rejects.
        /// </summary>
        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (_atXpGainOnly
                && !xpGained)
            {
                return false;
            }

            if (card == null)
            {
                return false;
            }

            if (card.type == CardType.Baby || card.type == _cardType)
            {
                var data = entity.GetModule<AnimalDataProvider>();

                // Example: allowed types with bits 0b0110 and category 0b0010 give 2, a match;
                // category 0b1000 gives 0, no match.
                if (data != null && ((long) data.AllowedEnclosureTypes & _cardCategory) > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The base check guarantees an Enclosure card; the category bitmask is then tested against the
    /// entity's enclosure types.
    /// </summary>
    public class BuildEnclosureTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildEnclosureTaskTrigger(IMessageBus messageBus, int category) : base(messageBus, CardType.Enclosure)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var enclosure = entity.GetModule<EnclosureDataProvider>();

            // If the entity has no EnclosureDataProvider module, the result is false.
            if (enclosure != null && ((long) enclosure.EnclosureTypes & _cardCategory) > 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The category is tested against the card's own category bits rather than an entity module.
    /// </summary>
    public class BuildDecorationTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildDecorationTaskTrigger(IMessageBus messageBus, int category, bool atXpGainOnly)
            : base(messageBus, CardType.Decoration, atXpGainOnly)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            // The base check has already ruled out a null card, so card.category is safe to read
            // here.
            if ((card.category & _cardCategory) > 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Whatever atXpGainOnly is, this trigger requires xpGained. Moves always report false, so they
    /// never match.
    /// </summary>
    public class BuildTypeTaskTrigger : BuildTaskTrigger
    {
        protected GameEntityType _entityType;

        public BuildTypeTaskTrigger(IMessageBus messageBus, CardType cardType, GameEntityType entityType) : base(
            messageBus, cardType)
        {
            _entityType = entityType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            if (xpGained)
            {
                var parkObject = entity.GetModule<ParkObjectDataProvider>();

                // The entity type must be the very same object as _entityType, compared with
                // ReferenceEquals rather than by value.
                if (parkObject != null && ReferenceEquals(_entityType, parkObject.GameEntityType))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Matches Building cards whose entity's BuildingDataProvider reports the configured building
    /// type.
    /// </summary>
    public class BuildBuildingTypeTaskTrigger : BuildTaskTrigger
    {
        private BuildingType _buildingType;

        public BuildBuildingTypeTaskTrigger(IMessageBus messageBus, BuildingType buildingType,
            bool atXpGainOnly = false) : base(
            messageBus, CardType.Building, atXpGainOnly)
        {
            _buildingType = buildingType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var building = entity.GetModule<BuildingDataProvider>();

            if (building != null && _buildingType == building.BuildingType)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Matches Decoration cards whose entity's DecorationDataProvider reports the configured
    /// decoration type.
    /// </summary>
    public class BuildDecorationTypeTaskTrigger : BuildTaskTrigger
    {
        private DecorationType _decorationType;

        public BuildDecorationTypeTaskTrigger(IMessageBus messageBus, DecorationType decorationType,
            bool atXpGainOnly = false) : base(
            messageBus, CardType.Decoration, atXpGainOnly)
        {
            _decorationType = decorationType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var decoration = entity.GetModule<DecorationDataProvider>();

            if (decoration != null && _decorationType == decoration.DecorationType)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Matches Animal cards whose entity's species type equals the configured string.
    /// </summary>
    public class BuildAnimalTypeTaskTrigger : BuildTaskTrigger
    {
        private string _animalType;

        public BuildAnimalTypeTaskTrigger(IMessageBus messageBus, string animalType, bool atXpGainOnly = false) : base(
            messageBus, CardType.Animal, atXpGainOnly)
        {
            _animalType = animalType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var animal = entity.GetModule<AnimalDataProvider>();

            // The string Equals here is an ordinal, case-sensitive comparison.
            if (animal != null && _animalType.Equals(animal.SpeciesType))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Matches Enclosure_Object cards by the GameObjectType of the entity's
    /// EnclosureObjectDataProvider.
    /// </summary>
    public class BuildEnclosureObjectTypeTrigger : BuildTaskTrigger
    {
        private string _enclosureObjectType;

        public BuildEnclosureObjectTypeTrigger(IMessageBus messageBus, string enclosureObjectType,
            bool atXpGainOnly = false) : base(
            messageBus, CardType.Enclosure_Object, atXpGainOnly)
        {
            _enclosureObjectType = enclosureObjectType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var enclosureObject = entity.GetModule<EnclosureObjectDataProvider>();

            if (enclosureObject != null && _enclosureObjectType.Equals(enclosureObject.GameObjectType))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Matches Enclosure cards by the GameObjectType of the entity's EnclosureDataProvider.
    /// </summary>
    public class BuildEnclosureTypeTrigger : BuildTaskTrigger
    {
        private string _enclosureType;

        public BuildEnclosureTypeTrigger(IMessageBus messageBus, string enclosureType, bool atXpGainOnly = false) : base(
            messageBus, CardType.Enclosure, atXpGainOnly)
        {
            _enclosureType = enclosureType;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            var parkObject = entity.GetModule<EnclosureDataProvider>();

            if (parkObject != null && _enclosureType.Equals(parkObject.GameObjectType))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Unlike BuildAnimalTaskTrigger, this tests the category of the enclosure the animal sits in,
    /// not the animal's allowed types. The base check is skipped here as well.
    /// </summary>
    public class BuildAnimalByEnclosureCategoryTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;

        public BuildAnimalByEnclosureCategoryTaskTrigger(IMessageBus messageBus, int category) : base(messageBus,
            CardType.Animal)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (_atXpGainOnly
                && !xpGained)
            {
                return false;
            }

            // A null card is let through, as are Baby and Animal cards. A message without a card
            // can still match through the entity's animal data.
            if (card == null || (card.type == CardType.Baby || card.type == _cardType))
            {
                var data = entity.GetModule<AnimalDataProvider>();

                if (data != null)
                {
                    // The animal data's EnclosureEntity is assumed to be set; its
                    // EnclosureDataProvider supplies the type bits tested against the category.
                    var enclosure = data.EnclosureEntity.GetModule<EnclosureDataProvider>();
                    if (enclosure != null && ((long) enclosure.EnclosureTypes & _cardCategory) > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Matches Animal cards whose rarity equals the configured CardRarity.
    /// </summary>
    public class BuildAnimalByRarityTaskTrigger : BuildTaskTrigger
    {
        private CardRarity _cardRarity;

        public BuildAnimalByRarityTaskTrigger(IMessageBus messageBus, CardRarity rarity) : base(
            messageBus, CardType.Animal)
        {
            _cardRarity = rarity;
        }

        protected override bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
        {
            if (!base.CheckTrigger(entity, card, xpGained))
            {
                return false;
            }

            // The base check already demands card.type == Animal.
            if (card.type == _cardType)
            {
                var rarity = card.rarity;

                if (rarity == _cardRarity)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
