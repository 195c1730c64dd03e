/*
 * Reads one VOCard from a token stream, accepting each field as a string, integer or boolean
 * token, so the same card parses whichever JSON type the server used. The last property name seen
 * picks the field for each value. Unknown string and integer values are kept in CardInfoToken, and
 * the first object end stops the read.
 */
namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
	using System;
	using GalsaNia.Quatatia.Helper;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using GalsaNia.Core.Util;
	using GalsaNia.Quatatia.Payment;

	public class VOCardConverter : JsonCreationConverter<VOCard>
	{
		public VOCardConverter()
		{
		}

		protected override VOCard Create(Type objectType, JObject jObject)
		{
			return new VOCard();
		}

		/// <summary>
		/// Builds a fresh VOCard on each call; reading runs until the first EndObject token.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VOCard card = new VOCard();
			string currentName = string.Empty;

			while (reader.Read())
			{
				// Tokens with no value, such as object and array starts or JSON null, only matter
				// for the EndObject check below.
				if (reader.Value != null)
				{
					if (reader.TokenType == JsonToken.PropertyName)
					{
						currentName = reader.Value.ToString();
					}

					// String tokens carry every field, including numbers sent as quoted text,
					// which int.Parse converts and rejects when not numeric.
					if (reader.TokenType == JsonToken.String)
					{
						if (currentName == "id")
						{
							// Id appears in both the string and integer branches, so "12" and 12
							// give the same card id.
							card.Id = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "name")
						{
							card.name = reader.Value.ToString();
						}
						else if (currentName == "type")
						{
							card.type = CardUtils.ConvertToCardType(reader.Value.ToString());
						}
						else if (currentName == "placement_xp")
						{
							card.placement_xp = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "exclude_terrain_type")
						{
							card.exclude_terrain_type = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "category")
						{
							card.category = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "rarity")
						{
							// An empty rarity string maps to Common rather than going through
							// ConvertToRarity.
							card.rarity = reader.Value.ToString() != string.Empty ? CardUtils.ConvertToRarity(reader.Value.ToString()) : CardRarity.Common;
						}
						else if (currentName == "stack_size")
						{
							card.stack_size = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "unique")
						{
							// String flags are true only for the exact text "1".
							card.unique = (reader.Value.ToString() == "1");
						}
						else if (currentName == "in_shop")
						{
							card.in_shop = (reader.Value.ToString() == "1");
						}
						else if (currentName == "in_trade")
						{
							card.in_trade = (reader.Value.ToString() == "1");
						}
						else if (currentName == "dimension")
						{
							card.Dimension = reader.Value.ToString();
						}
						else if (currentName == "free_space")
						{
							card.FreeSpace = reader.Value.ToString();
						}
						else if (currentName == "price_id")
						{
							card.price_id = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "currency")
						{
							card.Currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						else if (currentName == "price")
						{
							card.price = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "level")
						{
							card.level = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "normalized")
						{
							card.normalized = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "count")
						{
							card.count = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "last_action")
						{
							card.last_action = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "xp_count")
						{
							card.xp_count = int.Parse(reader.Value.ToString());
						}
						else
						{
							// The raw value is wrapped in a JValue under its property name, which
							// keeps fields this converter has no property for.
							card.CardInfoToken[currentName] = new JValue(reader.Value);   
						}
					}
					else if (reader.TokenType == JsonToken.Integer)
					{
						// Json.NET reports integers as 64-bit values, and ToString plus int.Parse
						// narrow them, so a number outside the int range throws. Name, type,
						// rarity, dimension, free_space and currency have no integer branch, so
						// integers under those names fall through to CardInfoToken.
						if (currentName == "id")
						{
							card.Id = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "placement_xp")
						{
							card.placement_xp = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "exclude_terrain_type")
						{
							card.exclude_terrain_type = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "category")
						{
							card.category = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "stack_size")
						{
							card.stack_size = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "price_id")
						{
							card.price_id = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "price")
						{
							card.price = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "level")
						{
							card.level = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "normalized")
						{
							card.normalized = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "count")
						{
							card.count = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "last_action")
						{
							card.last_action = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "xp_count")
						{
							card.xp_count = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "unique")
						{
							// An integer flag is true only for 1; values such as 0, 2 or -1 give
							// false.
							card.unique = int.Parse(reader.Value.ToString()) == 1;
						}
						else if (currentName == "in_shop")
						{
							card.in_shop = int.Parse(reader.Value.ToString()) == 1;
						}
						else if (currentName == "in_trade")
						{
							card.in_trade = int.Parse(reader.Value.ToString()) == 1;
						}
						else 
						{
							card.CardInfoToken[currentName] = new JValue(reader.Value);   
						}
					}
					else if (reader.TokenType == JsonToken.Boolean)
					{
						if (currentName == "unique")
						{
							// Boolean tokens set only the three flags; a boolean under any other
							// name is dropped rather than stored in CardInfoToken.
							card.unique = bool.Parse(reader.Value.ToString());
						}
						else if (currentName == "in_shop")
						{
							card.in_shop = bool.Parse(reader.Value.ToString());
						}
						else if (currentName == "in_trade")
						{
							card.in_trade = bool.Parse(reader.Value.ToString());
						}
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// The first EndObject ends the card and leaves the reader on that token.
					break;
				}
			}

			return card;
		}
	}
}
