/*
 * Holds one card's catalogue data together with the current user's ownership state. FromJToken
 * builds a card from server JSON, and user fields such as count, last action and manual unlock
 * arrive later through UpdateUserHasCardInfos, Update or FullyUpdate. Binary serialization writes
 * keys in GetObjectData and reads the same keys back in the serialization constructor. Price,
 * Description and Translation are computed on first read and cached, and a change to Count
 * publishes a UserCardChangedMessage on the message bus. Two cards are equal whenever their Ids
 * match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace GalsaNia.Quatatia.Modules.Cards {
	[Serializable]
	[JsonObject]
	[JsonConverter(typeof(VOCardConverter))]
	public class VOCard : ISerializable, ICard, ITradable {

		/// <summary>
		/// The cached price object, built from the flat price fields on first read or replaced by
		/// SetPrice.
		/// </summary>
		private IPrice _price;
		private string description;
		/// <summary>
		/// Extra typed data such as part or breeding info, which GetCardInfo looks up by type.
		/// </summary>
		private List<ICardInfo> _cardInfos = new List<ICardInfo>();
		private bool manually_unlocked;

		/// <summary>
		/// Set to an empty JObject only by the default constructor; the serialization constructor
		/// leaves it null.
		/// </summary>
		public JObject CardInfoToken;
		private string translation;

		public VOCard() {

			CardInfoToken = new JObject();
		}

		/// <summary>
		/// Deserialisierung.
		/// </summary>
		public VOCard( SerializationInfo info, StreamingContext ctxt ) {
			// The keys must match those written by GetObjectData. Enum values are unboxed as int
			// before the cast, and the Description and Translation caches start empty.
			Id = ( int )info.GetValue( "Id", typeof( int ) );
			name = ( string )info.GetValue( "name", typeof( string ) );
			type = ( CardType )( int )info.GetValue( "type", typeof( CardType ) );
			placement_xp = ( int )info.GetValue( "placement_xp", typeof( int ) );
			exclude_terrain_type = ( int )info.GetValue( "exclude_terrain_type", typeof( int ) );
			category = ( int )info.GetValue( "category", typeof( int ) );
			rarity = ( CardRarity? )info.GetValue( "rarity", typeof( CardRarity? ) );
			stack_size = ( int )info.GetValue( "stack_size", typeof( int ) );
			unique = ( bool )info.GetValue( "unique", typeof( bool ) );
			in_shop = ( bool )info.GetValue( "in_shop", typeof( bool ) );
			in_trade = ( bool )info.GetValue( "in_trade", typeof( bool ) );
			Dimension = ( string )info.GetValue( "Dimension", typeof( string ) );
			FreeSpace = ( string )info.GetValue( "FreeSpace", typeof( string ) );
			price_id = ( int )info.GetValue( "price_id", typeof( int ) );
			Currency = ( Currency )( int )info.GetValue( "Currency", typeof( Currency ) );
			price = ( int )info.GetValue( "price", typeof( int ) );
			level = ( int )info.GetValue( "level", typeof( int ) );
			normalized = ( int )info.GetValue( "normalized", typeof( int ) );
			count = ( int? )info.GetValue( "count", typeof( int? ) );
			last_action = ( int? )info.GetValue( "last_action", typeof( int? ) );
			xp_count = ( int? )info.GetValue( "xp_count", typeof( int? ) );
			built = ( bool? )info.GetValue( "built", typeof( bool? ) );
			ManuallyUnlocked = ( bool )info.GetValue( "manually_unlocked", typeof( bool ) );
			_cardInfos = ( List<ICardInfo> )info.GetValue( "cardInfos", typeof( List<ICardInfo> ) );
		}

		public bool? built { private get; set; }

		public int category { get; set; }

		public int? count { private get; set; }

		public int Count {
			get { return count.HasValue ? count.Value : 0; }
			set {
				// An absent count reads as 0. Setting 0 on a card with no count stores 0 but
				// publishes nothing, while going from 1 to 3 publishes a message with old value 1
				// and new value 3.
				int oldCount = count.HasValue ? count.Value : 0;
				count = value;
				if ( value != oldCount ) {
					ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>().Publish<UserCardChangedMessage>( new UserCardChangedMessage( this, this, oldCount, value ) );
				}
			}
		}

		public Currency Currency { get; set; }

		public string Description {
			get {
				// Looked up once from the name plus "_description" and then cached, so a later
				// change of name keeps the old text unless Description is set.
				if ( description == null ) {
					if ( !string.IsNullOrEmpty( name ) ) {
						description = Services.Loca.Get( name + "_description" );
					} else {
						description = string.Empty;
					}
				}
				return description;
			}
			set { description = value; }
		}

		public string Dimension { get; set; }

		public int exclude_terrain_type { get; set; }

		[JsonProperty( "free_space" )]
		public string FreeSpace { get; set; }

		public int Id { get; set; }

		public bool in_shop { get; set; }

		public bool in_trade { get; set; }

		public int? last_action { private get; set; }

		public int LastAction {
			get { return last_action.HasValue ? last_action.Value : 0; }
			set { last_action = value; }
		}

		public int level { get; set; }

		public bool ManuallyUnlocked {
			get { return manually_unlocked; }
			set { manually_unlocked = value; }
		}

		public string name { get; set; }

		public int normalized { get; set; }

		public int placement_xp { get; set; }

		public int price { get; set; }

		public IPrice Price {
			get {
				// Built once from price_id, price, Currency, level and normalized; changing those
				// fields afterwards leaves the cached price unchanged.
				if ( _price == null ) {
					_price = new VOPrice( price_id, price, Currency, level, normalized, string.Empty );
				}
				return _price;
			}
		}

		public int price_id { get; set; }

		public CardRarity? rarity { get; set; }

		public int ReleaseXp {
			get {
				// Two percent of the sell price, rounded down: 250 gives 5 and 49 gives 0.
				return ( int )Math.Floor( Price.SellPrice * 0.02 );
			}
		}

		public int stack_size { get; set; }

		public string Translation {
			get {
				// Cached after the first read, and an empty name yields an empty string. For part
				// cards, the translated name is passed as the name parameter of the "part_name"
				// template.
				if ( translation == null ) {
					if ( string.IsNullOrEmpty( name ) ) {
						translation = string.Empty;
					} else {
						translation = ServiceLocator.Instance.GetService<Services.ILocalization>().GetString( name + "_name" );
						if ( this.HasCardInfo<GalsaNia.Quatatia.CardParts.CardPartInfo>() ) {
							translation = ServiceLocator.Instance.GetService<Services.ILocalization>().GetString( "part_name", "name", translation );
						}
					}
				}
				return translation;
			}
			set {
				translation = value;
			}
		}

		public CardType type { get; set; }

		public bool unique { get; set; }

		public int? xp_count { private get; set; }

		public static VOCard FromJToken( JToken cardData ) {
			// Text flags count as true only when they are exactly "1", and an empty rarity becomes
			// Common. built is left null, and the manual unlock flag stays false until
			// UpdateUserHasCardInfos supplies it.
			return new VOCard() {
				Id					= cardData.Value<int>( "id" ),
				name				= cardData.Value<string>( "name" ),
				type				= CardUtils.ConvertToCardType( cardData.Value<string>( "type" ) ),
				placement_xp		= cardData.Value<int>( "placement_xp" ),
				exclude_terrain_type = cardData.Value<int>( "exclude_terrain_type" ),
				category			= cardData.Value<int>( "category" ),
				rarity				= cardData.Value<string>( "rarity" ) != string.Empty ? CardUtils.ConvertToRarity( cardData.Value<string>( "rarity" ) ) : CardRarity.Common,
				stack_size			= cardData.Value<int>( "stack_size" ),
				unique				= cardData.Value<string>( "unique" ) == "1",
				in_shop				= cardData.Value<string>( "in_shop" ) == "1",
				in_trade			= cardData.Value<string>( "in_trade" ) == "1",
				Dimension			= cardData.Value<string>( "dimension" ),
				FreeSpace			= cardData.Value<string>( "free_space" ),
				price_id			= cardData.Value<int>( "price_id" ),
				Currency			= EnumConverter<Currency>.Convert( cardData.Value<string>( "currency" ), true ),
				price				= cardData.Value<int>( "price" ),
				level				= cardData.Value<int>( "level" ),
				normalized			= cardData.Value<int>( "normalized" ),
				count				= cardData.Value<int?>( "count" ),
				last_action			= cardData.Value<int?>( "last_action" ),
				xp_count			= cardData.Value<int?>( "xp_count" ),
				built				= default( bool? )
			};
		}

		public void AddCardInfo( ICardInfo cardInfo ) {
			_cardInfos.Add( cardInfo );
		}

		public override bool Equals( object obj ) {
			// Compares Ids only, so two copies of a card with different counts are equal;
			// GetHashCode also uses only the Id, which keeps hashed collections consistent.
			if ( obj != null && obj is VOCard ) {
				VOCard other = ( VOCard )obj;
				if ( other.Id == Id ) {
					return true;
				}
			}
			return false;
		}

		public void FullyUpdate( ICard card ) {
			// Copies display data, price and Count from the other card. Id, category, placement
			// XP, terrain exclusion, dimension, free space, card infos and xp are kept. Count is
			// set last, so its change message goes out after the other fields are in place.
			LastAction		= card.LastAction;
			in_shop			= card.in_shop;
			in_trade		= card.in_trade;
			manually_unlocked = card.ManuallyUnlocked;
			name			= card.name;
			SetPrice( card.Price );
			rarity			= card.rarity;
			stack_size		= card.stack_size;
			Translation		= card.Translation;
			type			= card.type;
			unique			= card.unique;
			Count			= card.Count;
		}

		public T GetCardInfo<T>() where T : ICardInfo {
			// Returns the first info of that type, or the default value when none is attached.
			return GetCardInfos<T>().FirstOrDefault();
		}

		public IEnumerable<T> GetCardInfos<T>() where T : ICardInfo {
			return _cardInfos.OfType<T>();
		}

		public IEnumerable<ICardInfo> GetCardInfos() {
			return _cardInfos;
		}

		public override int GetHashCode() {
			return Id.GetHashCode() * 17;
		}

		public virtual void GetObjectData( SerializationInfo info, StreamingContext context ) {
			info.AddValue( "Id", Id );
			info.AddValue( "name", name );
			info.AddValue( "type", type );
			info.AddValue( "placement_xp", placement_xp );
			info.AddValue( "exclude_terrain_type", exclude_terrain_type );
			info.AddValue( "category", category );
			info.AddValue( "rarity", rarity );
			info.AddValue( "stack_size", stack_size );
			info.AddValue( "unique", unique );
			info.AddValue( "in_shop", in_shop );
			info.AddValue( "in_trade", in_trade );
			info.AddValue( "Dimension", Dimension );
			info.AddValue( "FreeSpace", FreeSpace );
			info.AddValue( "price_id", price_id );
			info.AddValue( "Currency", Currency );
			info.AddValue( "price", price );
			info.AddValue( "level", level );
			info.AddValue( "normalized", normalized );
			info.AddValue( "count", count );
			info.AddValue( "last_action", last_action );
			info.AddValue( "xp_count", xp_count );
			info.AddValue( "built", built );
			info.AddValue( "manually_unlocked", ManuallyUnlocked );
			info.AddValue( "cardInfos", _cardInfos );
		}

		public void Update( ICard card ) {
			// LastAction is taken from the incoming card when this card has no count or its count
			// grows, for example from 2 to 5; a drop from 5 to 1 keeps the old LastAction.
			if ( Count == 0 || Count < card.Count ) {
				LastAction = card.LastAction;
			}
			Count = card.Count;
		}

		public void UpdateUserHasCardInfos( UserHasCardData data ) {
			// Writes the raw fields directly and bypasses the Count setter, so no change message
			// is published.
			count = data.count;
			last_action = data.last_action;
			xp_count = data.xp_count;
			built = data.built;
			ManuallyUnlocked = data.man_unlocked;
		}

		private void SetPrice( IPrice price ) {
			// Spreads the price over the flat fields that serialization writes, with normalized
			// taking the sell price, and keeps the object itself as the cached Price.
			price_id	= price.Id;
			this.price	= price.Price;
			Currency	= price.Currency;
			level		= price.MinLevel;
			normalized	= price.SellPrice;
			_price		= price;
		}
	}
}
