/*
 * Breeding details attached to a card, filled from JSON or binary serialization, with its two raw
 * prices exposed as IPrice objects. The raw amounts are write-only from outside. Other code reads
 * them through BreedingPrice (default currency) and BreedingFodderPrice (premium currency), each
 * built on first access and then cached.
 */
using System.Runtime.Serialization;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding
{
  [Newtonsoft.Json.JsonObject, System.Serializable]
  public class BreedingCardInfo : ISerializable, ICardInfo
  {
    private IPrice _breedingPrice;
    private IPrice _breedingFodderPrice;

    public BreedingCardInfo() {
    }

    /// <summary>
    /// Reads the same five keys GetObjectData writes; Card is not serialized and stays null after
    /// this.
    /// </summary>
    public BreedingCardInfo(SerializationInfo info, StreamingContext ctxt)
    {
      RequiredSpace = (string) info.GetValue("RequiredSpace", typeof(string));
      FavoredBy = (string) info.GetValue("FavoredBy", typeof(string));
      BreedingProb = (float) info.GetValue("BreedingProb", typeof(float));
      breeding_price = (int) info.GetValue("breeding_price", typeof(int));
      breeding_fodder_premium = (int) info.GetValue("breeding_fodder_premium", typeof(int));
    }

    public ICard Card { get; set; }

    [JsonProperty("required_space")]
    public string RequiredSpace { get; set; }

    [JsonProperty("favored_by")]
    public string FavoredBy { get; set; }

    [JsonProperty("breeding_prob")]
    public float BreedingProb { get; set; }

    /// <summary>
    /// The setter is public for JSON and FromJToken but the getter is private, so the amount is
    /// only read through BreedingPrice.
    /// </summary>
    public int breeding_price { private get; set; }

    public int breeding_fodder_premium { private get; set; }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("RequiredSpace", this.RequiredSpace);
      info.AddValue("FavoredBy", this.FavoredBy);
      info.AddValue("BreedingProb", BreedingProb);
      info.AddValue("breeding_price", breeding_price);
      info.AddValue("breeding_fodder_premium", breeding_fodder_premium);
    }

    /// <summary>
    /// Builds the object by hand from the same snake_case keys used in the JsonProperty names.
    /// </summary>
    public static BreedingCardInfo FromJToken(JToken token)
    {
      return new BreedingCardInfo
      {
        RequiredSpace = token.Value<string>("required_space"),
        FavoredBy = token.Value<string>("favored_by"),
        BreedingProb = token.Value<float>("breeding_prob"),
        breeding_price = token.Value<int>("breeding_price"),
        breeding_fodder_premium = token.Value<int>("breeding_fodder_premium")
      };
    }

    public IPrice BreedingPrice
    {
      get
      {
        // Cached on first read, so changing breeding_price later leaves the returned price as it
        // was: set 50, read, set 80, and BreedingPrice still shows 50.
        if(_breedingPrice == null)
        {
          _breedingPrice = new VOPrice
          {
            Price = breeding_price,
            Currency = Currency.Default
          };
        }
        return _breedingPrice;
      }
    }

    public IPrice BreedingFodderPrice
    {
      get
      {
        if(_breedingFodderPrice == null)
        {
          _breedingFodderPrice = new VOPrice
          {
            Price = breeding_fodder_premium,
            Currency = Currency.Premium
          };
        }
        return _breedingFodderPrice;
      }
    }
  }
}
