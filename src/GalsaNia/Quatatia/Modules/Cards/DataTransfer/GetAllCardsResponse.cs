/*
 * Reads the all-cards reply by streaming tokens instead of binding properties.
 * GetAllCardsResponseConverter walks the JSON once, keeps the last property name seen, and writes
 * each string value into either the response or the card currently being built. An array start
 * switches to card mode, where every object start begins a new VOCard and every object end adds it
 * to the list. The array end, followed by the next object end, stops the read.
 */
namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
	using System;
	using System.Collections.Generic;
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Modules.Cache;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using GalsaNia.Core.Util;
	using GalsaNia.Quatatia.Payment;

	public class GetAllCardsResponse : ICacheResponse
	{
		public GetAllCardsResponse()
		{
		}

		/// <summary>
		/// The converter sets this only from a JSON string equal to "true"; a JSON boolean is a
		/// non-string token and is skipped.
		/// </summary>
		[JsonProperty("checksum_matches")]
		public bool ChecksumMatches { get; set; }

		public string Checksum { get; set; }

		public List<VOCard> Cards { get; set; }
	}

	public class GetAllCardsResponseConverter : JsonCreationConverter<GetAllCardsResponse>
	{
		public GetAllCardsResponseConverter()
		{
		}

		protected override GetAllCardsResponse Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new GetAllCardsResponse();
		}

		/// <summary>
		/// Only string tokens are assigned; numbers, booleans and nulls in the payload are passed
		/// over, so a field sent as a bare number keeps its default. Numeric fields go through
		/// int.Parse, which throws on text such as an empty string.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			GetAllCardsResponse response = new GetAllCardsResponse();
			// This placeholder card receives any values read before the array begins, and it is
			// never added to the list.
			VOCard card = new VOCard();
			// Holds the most recent property name; each value is matched against it until the next
			// name replaces it.
			string currentName = string.Empty;
			bool useCards = false;
			bool endCards = false;
			while (reader.Read())
			{
				if (reader.Value != null)
				{
					if (reader.TokenType == JsonToken.PropertyName)
					{
						currentName = reader.Value.ToString();
					}

					if (reader.TokenType == JsonToken.String)
					{
						if (currentName == "checksum_matches")
						{
							response.ChecksumMatches = reader.Value.ToString() == "true";
						}
						else if (currentName == "id")
						{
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
							// An empty rarity string means Common; any other text goes through
							// ConvertToRarity.
							card.rarity = reader.Value.ToString() != string.Empty ? CardUtils.ConvertToRarity(reader.Value.ToString()) : CardRarity.Common;   
						}
						else if (currentName == "stack_size")
						{
							card.stack_size = int.Parse(reader.Value.ToString());
						}
						else if (currentName == "unique")
						{
							// Only the exact string "1" counts as true; "true" or "0" give false.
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
							// Names without a branch keep their raw value in the card's
							// CardInfoToken under the same name.
							card.CardInfoToken[currentName] = new JValue(reader.Value);   
						}
					}
				}
				else
				{
					if (reader.TokenType == JsonToken.StartArray)
					{
						// Each array start replaces the list, so the cards come from the last
						// array opened.
						response.Cards = new List<VOCard>();
						useCards = true;
					}

					if (reader.TokenType == JsonToken.EndArray)
					{
						useCards = false;
						endCards = true;
					}

					if (reader.TokenType == JsonToken.StartObject && useCards)
					{
						card = new VOCard();
						card.built = null; // Set built to null so that we do not know if the card is built (stack) or not (default)
					}

					if (reader.TokenType == JsonToken.EndObject && useCards)
					{
						response.Cards.Add(card);
					}

					// After the array closes, the next object end is the response object's own,
					// which finishes the read and leaves the reader on that token.
					if (reader.TokenType == JsonToken.EndObject && endCards)
					{
						break;
					}
				}
			}

			return response;
		}
	}
}
