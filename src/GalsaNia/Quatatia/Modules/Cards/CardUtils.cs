/*
 * Maps cards to sprites from the AnimationRepository, and converts server strings and animal data
 * into card enums and category flags. Sprite lookups first check that the own instance's park
 * manager is initialized and return null otherwise. They then try a chain of image keys built from
 * the factory template or the card name, ending in a question-mark icon for random cards. The
 * conversion helpers depend only on their inputs.
 */
namespace GalsaNia.Quatatia.Modules.Cards
{
	using System;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Modules.Trade;
	using GalsaNia.Quatatia.Park;
	using GalsaNia.Quatatia.Park.Factories;
	using GalsaNia.Quatatia.ValueObjects;
	using GalsaNia.Core.Util;

	public static class CardUtils
	{
		public static SetAnimationFrame GetCardImageSprite(ICard card)
		{
			string suffix = "_card";
			return GetSprite(card, suffix);
		}

		/// <summary>
		/// The closeup lookup skips the factory's own image name; if it still finds nothing, the
		/// regular card sprite, which does consult the factory, is used instead. A random card
		/// never reaches that fallback, because GetSprite already returns the question-mark icon
		/// for it.
		/// </summary>
		public static SetAnimationFrame GetContextMenuImageSprite(ICard card)
		{
			string suffix = "_closeup";
			SetAnimationFrame spriteImage = GetSprite(card, suffix, false);

			if (spriteImage == null)
			{
				return GetCardImageSprite(card);
			}

			return spriteImage;
		}

		public static SetAnimationFrame GetImageSpriteByName(string cardImageName)
		{			
			IParkManager parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
			if (!parkManager.IsInitialized)
			{
				return null;
			}

			AnimationRepository repository = ServiceLocator.Instance.GetService<AnimationRepository>();
			if (repository.HasImage(cardImageName))
			{
				return repository.GetImage(cardImageName);
			}
			
			return null;
		}

		/// <summary>
		/// Key order is the template's game_object_type plus the suffix, then the same key with
		/// "_baby" removed, then, only if includeFactories, the factory's image name for the card.
		/// Cards named ground_path and cards without a factory use the card name instead and skip
		/// the factory step.
		/// </summary>
		private static SetAnimationFrame GetSprite(ICard card, string suffix, bool includeFactories = true)
		{
			SetAnimationFrame spriteImage = null;

			IParkManager parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
			if (!parkManager.IsInitialized)
			{
				return null;
			}

			IQuataTiaEntityFactory factory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactoryByCard(card);			
			AnimationRepository repository = ServiceLocator.Instance.GetService<AnimationRepository>();

			if (factory != null && !card.name.StartsWith("ground_path"))
			{
				VOParkObjectTemplate template = factory.GetTemplateByCardID(card.Id);
				if (template != null)
				{
					string key = template.game_object_type + suffix;

					// The baby-free key is taken before the npc_ prefix is added, so for an Npc
					// template "bear_baby" with "_card" the keys tried are "npc_bear_baby_card"
					// and then "bear_card".
					string keyEgg = key.Replace("_baby", string.Empty);

					if (card.type == CardType.Npc)
					{
						key = "npc_" + key;
					}

					if (repository.HasImage(key))
					{
						spriteImage = repository.GetImage(key);
					}
					else if (keyEgg != key && repository.HasImage(keyEgg))
					{
						spriteImage = repository.GetImage(keyEgg);
					}
					else if (includeFactories)
					{
						// The factory may return a null name, which leaves the sprite unset.
						key = factory.GetCardImageName(card.Id);
						if (key != null && repository.HasImage(key))
						{
							spriteImage = repository.GetImage(key);
						}
					}
				}
			}
			else
			{
				string key = card.name + suffix;

				string keyEgg = key.Replace("_baby", string.Empty);

				if (card.type == CardType.Npc)
				{
					key = "npc_" + key;
				}

				if (repository.HasImage(key))
				{
					spriteImage = repository.GetImage(key);
				}
				else if (keyEgg != key && repository.HasImage(keyEgg))
				{
					spriteImage = repository.GetImage(keyEgg);
				}
			}

			// card image unkown replace with questionmark
			if (spriteImage == null && card is VORandomCard)
			{
				spriteImage = repository.GetImage("icon_card_questionmark");
			}

			return spriteImage;
		}

        public static CardRarity ConvertToRarity(string aString)
        {
            return EnumConverter<CardRarity>.Convert(aString, true);
        }

        /// <summary>
        /// Capitalizes the first letter of each underscore-separated part before the conversion, so
        /// "ground_path" becomes "Ground_Path". An empty part, as from a leading underscore or an
        /// empty string, throws because item[0] is out of range.
        /// </summary>
        public static CardType ConvertToCardType(string aString)
        {
            //Format string
            string[] split = aString.Split('_');

            for (int i = 0; i < split.Length; i++)
            {
                string item = split[i];
                split[i] = Char.ToUpper(item[0]) + item.Substring(1);
            }

            aString = string.Join("_", split);

            return EnumConverter<CardType>.Convert(aString, false);
        }

        /// <summary>
        /// Decoration cards use the decorations category enum; every other type, Unknown included,
        /// falls back to the animals and enclosures one.
        /// </summary>
        public static Type GetCategoryOfCardType(CardType type)
        {
            switch (type)
            {
                case CardType.Decoration:
                    return typeof(CardDecorationsCategory);
                default:
                    return typeof(CardAnimalsEnclosuresCategory);
            }
        }

		/// <summary>
		/// Gets the loca string (without actual translation) for name of the card.
		/// </summary>
		/// <returns>The loca string.</returns>
		/// <param name="card">Card.</param>
		public static string GetLocaString(ICard card)
		{
			return card.name + "_name";
		}

        /// <summary>
        /// Adds one category flag per allowed enclosure type, so an animal allowed in Pond and
        /// Grass enclosures gets Shoreside plus Grass. Names do not match one to one: Roofed maps
        /// to Misc, Cold to Cave, Desert to Sand and Forest to Jungle. With no allowed types the
        /// result is 0, which the two-argument CardFilter constructor treats as no category
        /// restriction.
        /// </summary>
        public static int GetDefaultEnclosureCategoryForAnimal(AnimalDataProvider animalData)
        {
            int cat = 0;

            if ((animalData.AllowedEnclosureTypes & (uint)EnclosureTypes.Roofed) > 0)
            {
                cat += (int)CardAnimalsEnclosuresCategory.Misc;
            }

            if ((animalData.AllowedEnclosureTypes & (uint)EnclosureTypes.Pond) > 0)
            {
                cat += (int)CardAnimalsEnclosuresCategory.Shoreside;
            }

            if ((animalData.AllowedEnclosureTypes & (uint)EnclosureTypes.Cold) > 0)
            {
                cat += (int)CardAnimalsEnclosuresCategory.Cave;
            }

            if ((animalData.AllowedEnclosureTypes & (uint)EnclosureTypes.Desert) > 0)
            {
                cat += (int)CardAnimalsEnclosuresCategory.Sand;
            }

            if ((animalData.AllowedEnclosureTypes & (uint)EnclosureTypes.Grass) > 0)
            {
                cat += (int)CardAnimalsEnclosuresCategory.Grass;
            }

            if ((animalData.AllowedEnclosureTypes & (uint)EnclosureTypes.Forest) > 0)
            {
                cat += (int)CardAnimalsEnclosuresCategory.Jungle;
            }
			
            if ((animalData.AllowedEnclosureTypes & (uint)EnclosureTypes.Volcano) > 0)
            {
                cat += (int)CardAnimalsEnclosuresCategory.Volcano;
            }

            return cat;
        }
	}
}
