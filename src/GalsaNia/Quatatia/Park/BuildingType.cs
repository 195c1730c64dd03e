/*
 * Defines a closed set of building types as shared instances keyed by their string, created in the
 * static constructor. Strings convert to these instances implicitly, and unknown strings throw
 * InvalidCastException. Equality compares the strings, except that SHOP is equal to FOOD and
 * SOUVENIR in both directions. BuildingTypeConverter writes and reads the type string for
 * Json.NET.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
	[Serializable]
	public class BuildingType
	{
		#region static
		private static Dictionary<string, BuildingType> _types;

		static BuildingType()
		{
			// The dictionary must exist before any Add call below; a repeated key would throw from
			// Dictionary.Add.
			_types = new Dictionary<string, BuildingType>();

			ADMINISTRATION = Add("administration");
			BREEDING = Add("breeding");
			FOOD = Add("food");
			SOUVENIR = Add("souvenir");
			TOILET = Add("toilet");
			TRANSPORT = Add("transport");
			TRASH = Add("trash");

			SHOP = Add("shop");
		}

		public static BuildingType ADMINISTRATION { get; private set;}
		public static BuildingType BREEDING { get; private set;}
		public static BuildingType FOOD {get; private set; }
		public static BuildingType SOUVENIR {get; private set;}
		public static BuildingType TOILET {get; private set;}
		public static BuildingType TRANSPORT {get; private set;}
		public static BuildingType TRASH {get; private set;}

		public static BuildingType SHOP { get; private set; }

		protected static BuildingType Add(string type)
		{
			var buildingType = new BuildingType(type);
			_types.Add(type, buildingType);
			return buildingType;
		}
		#endregion
		
		private BuildingType(string type)
		{
			this.TypeString = type;
		}

		public string TypeString {get; private set;}
		
		/// <summary>
		/// FOOD and SOUVENIR are not equal to each other, but each is equal to SHOP.
		/// </summary>
		public override bool  Equals (object obj)
		{
			if(obj is BuildingType)
			{
				BuildingType other = (BuildingType)obj;
				
				if( other.TypeString != null && other.TypeString.Equals(this.TypeString) == true)
				{
					return true;
				}
				
				if(this.TypeString.Equals(BuildingType.SHOP.TypeString))
				{
					return other.TypeString.Equals(BuildingType.FOOD.TypeString) || other.TypeString.Equals(BuildingType.SOUVENIR.TypeString);
				}
				
				if(other.TypeString.Equals(BuildingType.SHOP.TypeString))
				{
					return this.TypeString.Equals(BuildingType.FOOD.TypeString) || this.TypeString.Equals(BuildingType.SOUVENIR.TypeString);
				}
 			}
			
			return false;
		}
		
		public override int GetHashCode()
		{
			return this.TypeString.GetHashCode();
		}

		public static implicit operator BuildingType(string s)
		{
			if (_types.ContainsKey(s))
			{
				return _types[s];
			}
			throw new InvalidCastException("Cannot cast " + s + " to BuildingType: no type found for " + s);
		}

		public static bool operator ==(BuildingType a, BuildingType b)
		{
			// Either operand being null gives false, even if both are null.
			if((object) a == null || (object) b == null)
				return false;
			
			return a.Equals(b);
		}

		public static bool operator ==(BuildingType a, string b)
		{
			if((object) a == null || b == null)
				return false;

			// Comparing with an unknown string throws rather than returning false.
			if (!_types.ContainsKey(b))
			{
				throw new InvalidCastException("Cannot cast " + b + " to BuildingType: no type found for " + b);
			}

			return a.Equals(_types[b]);
		}

		public static bool operator !=(BuildingType a, BuildingType b)
		{
			return !(a == b);
		}

		public static bool operator !=(BuildingType a, string b)
		{
			return !(a == b);
		}
	}

	public class BuildingTypeConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(((BuildingType) value).TypeString);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.String)
			{
				string s = (string) reader.Value;
				return (BuildingType) s;
			}
			// Tokens that are not strings, such as JSON null, read as null.
			return null;
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof (BuildingType) == objectType;
		}
	}

}
