/*
 * A card object that stands for a random part of a given rarity rather than a specific card. Its
 * name, rarity, type, localized texts and attached card infos survive a custom ISerializable round
 * trip. The name and description are localized lazily on first read and then cached in private
 * fields. Card infos are kept in one list and fetched by runtime type, so a caller asks for the
 * info kind it needs instead of knowing the list layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Trade
{
	[Serializable]
	[JsonObject]
	public class VORandomCard :
		ISerializable,
		Cards.ICard,
		ITradable
	{
		/// <summary>
		/// Holds infos of mixed concrete types; GetCardInfos filters this list by type on each
		/// call.
		/// </summary>
		private List<Cards.ICardInfo> _cardInfos = new List<Cards.ICardInfo>();

		/// <summary>
		/// Cached localized name, filled on the first read of Translation unless set directly.
		/// </summary>
		private string translation;

		/// <summary>
		/// Cached localized description, filled on the first read of Description unless set
		/// directly.
		/// </summary>
		private string description;
		
		public VORandomCard()
		{
		}

		/// <summary>
		/// Deserializing constructor; each key read here must match a key written in GetObjectData,
		/// or GetValue fails for the missing entry.
		/// </summary>
		public VORandomCard(SerializationInfo info, StreamingContext ctxt)
		{
			Id = (int)info.GetValue("Id", typeof(int));
			name = (string)info.GetValue("name", typeof(string));
			rarity = (Cards.CardRarity?)info.GetValue("rarity", typeof(Cards.CardRarity?));
			type = (Cards.CardType)info.GetValue("type", typeof(Cards.CardType));
			Translation = (string)info.GetValue("Translation", typeof(string));
			Description = (string)info.GetValue("Description", typeof(string));
			_cardInfos = (List<Cards.ICardInfo>)info.GetValue("cardInfos", typeof(List<Cards.ICardInfo>));
		}

		/// <summary>
		/// Cards built here always get Id -1 and the Part type; only name and rarity vary.
		/// </summary>
		public VORandomCard(string name, Cards.CardRarity? rarity)
		{
			Id = -1;
			this.name = name;
			this.rarity = rarity;
			type = Cards.CardType.Part;
		}

		/// <summary>
		/// Explicit ICard member that forwards to the public rarity property, so both views read
		/// and write one stored value.
		/// </summary>
		Cards.CardRarity? Cards.ICard.rarity
		{
			get { return rarity; }
			set { rarity = value; }
		}

		/// <summary>
		/// OfType filters lazily, so the result reflects the list at enumeration time, including
		/// infos added after this call.
		/// </summary>
		public IEnumerable<T> GetCardInfos<T>() where T : Cards.ICardInfo
		{
			return _cardInfos.OfType<T>();
		}

		public T GetCardInfo<T>() where T : Cards.ICardInfo
		{
			// Returns the first info of type T in insertion order, or default(T) when none is
			// present.
			return GetCardInfos<T>().FirstOrDefault();
		}

		public void AddCardInfo(Cards.ICardInfo cardInfo)
		{
			_cardInfos.Add(cardInfo);
		}

		public int Id { get; set; }

		public string name { get; set; }

		public Cards.CardRarity? rarity { get; set; }
		public Cards.CardType type { get; set; }

		/// <summary>
		/// Reads the Translation and Description properties rather than the fields, so any pending
		/// lazy lookup runs first and the resolved text is stored; the deserializing constructor
		/// then restores it without a new lookup.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", Id);
			info.AddValue("name", name);
			info.AddValue("rarity", rarity);
			info.AddValue("type", type);
			info.AddValue("Translation", Translation);
			info.AddValue("Description", Description);
			info.AddValue("cardInfos", _cardInfos);
		}

		public string Translation
		{
			get
			{
				if (translation == null)
				{
					// The lookup key is the card name plus "_name"; a null result leaves the field
					// null, so the lookup repeats on the next read.
					translation = Loca.Get(name + "_name");
				}

				return translation;
			}
			set { translation = value; }
		}

		public string Description
		{
			get
			{
				if (description == null)
				{
					// The nullable rarity is cast to int, so rarity must be non-null the first
					// time this is read unless Description was assigned beforehand.
					description = Loca.Get("random_part_description", "rarity", ((int) rarity).ToString());
				}

				return description;
			}
			set { description = value; }
		}
		public int category
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public int stack_size
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public Quatatia.Payment.IPrice Price
		{
			get { throw new NotImplementedException(); }
		}

		public int Count
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public int LastAction
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

        public int ReleaseXp
        {
            get { throw new NotImplementedException(); }
        }

		public string Dimension
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public string FreeSpace
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public bool unique
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public bool in_shop
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public bool in_trade
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

        public bool ManuallyUnlocked
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

		public void Update(Cards.ICard card)
		{
			throw new NotImplementedException();
		}

		public void FullyUpdate(Cards.ICard card)
		{
			throw new NotImplementedException();
		}

		public void UpdateUserHasCardInfos(Cards.UserHasCardData data)
		{
			throw new NotImplementedException();
		}
	}
}
