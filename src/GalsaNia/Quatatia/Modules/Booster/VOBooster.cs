/*
 * Data objects for boosters: stock entries, booster cards, list entries and per-quality prices.
 * VOBoosterCard can be built from an ICard by copying its fields and flattening its price. On top
 * of VOCard's binary serialization it adds three fields of its own. VOBoosterCardConverter creates
 * cards for JSON reading and attaches card part info when the JSON carries a redeem card id.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Booster;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.CardParts;

namespace GalsaNia.Quatatia.Modules.Booster
{
  public class VOBooster
  {
    [JsonProperty("quality_id")]
    public int QualityId { get; set; }

    /// <summary>
    /// BoosterWindow groups stock counts by this value.
    /// </summary>
    public BoosterQuality Quality { get; set; }

    public int Count { get; set; }
  }

  [Serializable, JsonObject, JsonConverter(typeof(VOBoosterCardConverter))]
  public class VOBoosterCard : VOCard
  {
    public VOBoosterCard()
    {
    }

    /// <summary>
    /// Copies the card's fields and flattens its price object into price, Currency, price_id, level
    /// and normalized; parts starts at 1.
    /// </summary>
    public VOBoosterCard(ICard card)
    {
      Id = card.Id;
      category = card.category;
      Dimension = card.Dimension;
      FreeSpace = card.FreeSpace;
      name = card.name;
      rarity = card.rarity;
      stack_size = card.stack_size;
      type = card.type;
      count = card.Count;
      LastAction = card.LastAction;
      Translation = card.Translation;
      Description = card.Description;

      unique = card.unique;
      in_shop = card.in_shop;
      in_trade = card.in_trade;
      ManuallyUnlocked = card.ManuallyUnlocked;

      price = card.Price.Price;
      Currency = card.Price.Currency;
      price_id = card.Price.Id;
      level = card.Price.MinLevel;
      normalized = card.Price.SellPrice;

      parts = 1;
    }

    /// <summary>
    /// Reads the three keys written by GetObjectData; names and types must stay in step with it.
    /// </summary>
    public VOBoosterCard(SerializationInfo info, StreamingContext ctxt)
      : base(info, ctxt)
    {
      Revealed = (bool)info.GetValue("Revealed", typeof(bool));
      BoosterId = (int)info.GetValue("BoosterId", typeof(int));
      parts = (int?)info.GetValue("parts", typeof(int?));
    }

    public bool Revealed { get; set; }

    [JsonProperty("booster_id")]
    public int BoosterId { get; set; }

    public int? parts { get; set; }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Revealed", Revealed);
      info.AddValue("BoosterId", BoosterId);
      info.AddValue("parts", this.parts);
    }
  }

  public class VOBoosterCardConverter : JsonCreationConverter<VOBoosterCard>
  {
    protected override VOBoosterCard Create(Type objectType, JObject jObject)
    {
      VOBoosterCard booster = new VOBoosterCard();

      //check if CardPartInfo is in Booster
      if (jObject["redeem_card_id"].Value<int?>() != null)
      {
        // The whole object is deserialized again as CardPartInfo, and its redeem card is looked up
        // through the global service locator before being attached.
        var info = Converter.DeserializeObject<CardPartInfo>(jObject.ToString());
        info.RedeemCard = ServiceLocator.Instance.GetService<ICardManager>().GetCard(info.redeem_card_id);
        booster.AddCardInfo(info);
      }

      return booster;
    }

    public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
      // An array token is read as no card and null is returned; any other token goes through the
      // base converter.
      if (reader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
      {
        //Must be an empty array => json fail
        reader.Read();
        return null;
      }

      return base.ReadJson(reader, objectType, existingValue, serializer);
    }
  }

  public class VOBoosterListEntry
  {
    [JsonProperty("id")]
    public int CardId { get; set; }

    public bool Revealed { get; set; }

    public ICard Card { get; set; }
  }

  public class VOBoosterPrice : VOPrice
  {
    public VOBoosterPrice(int id, int price, Currency currency, int minLevel, int normalized, string identifier = "")
      : base(id, price, currency, minLevel, normalized, identifier)
    {
    }

    /// <summary>
    /// BoosterWindow uses this as the key when indexing prices per quality.
    /// </summary>
    public BoosterQuality Quality { get; set; }
  }
}
