/*
 * Defines the fixed set of enclosure object kinds (drinking, feeding, toy, waterhole and lair) as
 * shared instances registered by name in a static dictionary. A string converts implicitly to its
 * registered instance. Equality and hashing go by TypeString, so any two instances with matching
 * TypeString are equal.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park {
	public class EnclosureObjectType {
		
		private static Dictionary<string,EnclosureObjectType> _types;
		
		private EnclosureObjectType(string type) 
		{
			TypeString = type;
		}
		
		/// <summary>
		/// Runs before the type is first used, so the five properties and the lookup map are filled
		/// before any conversion.
		/// </summary>
		static EnclosureObjectType() 
		{
			_types = new Dictionary<string, EnclosureObjectType>();
			
			DRINKING = Add("drinking");
			FEEDING = Add("feeding");
			TOY = Add("toy");
			WATERHOLE = Add("waterhole");
			LAIR = Add("lair");
		}

		public static EnclosureObjectType DRINKING { get; private set; }
		public static EnclosureObjectType FEEDING { get; private set; }
		public static EnclosureObjectType TOY { get; private set; }
		public static EnclosureObjectType WATERHOLE { get; private set; }
		public static EnclosureObjectType LAIR { get; private set; }

		public string TypeString {get; private set;}
		
		protected static EnclosureObjectType Add(string type) {
			EnclosureObjectType ret = new EnclosureObjectType(type);
			_types.Add(type, ret);
			return ret;
		}
		
		public override bool Equals (object obj)
		{
			if (obj is EnclosureObjectType) {
				EnclosureObjectType dc = (EnclosureObjectType)obj;
				if(dc.TypeString != null && dc.TypeString.Equals(this.TypeString)) 
				{
					return true;
				}
			}
			
			return false;
			
		}
		
		public override int GetHashCode ()
		{
			return TypeString.GetHashCode();
		}
		
		/// <summary>
		/// Example: "toy" returns TOY, while "Toy" throws InvalidCastException because the default
		/// dictionary lookup is case-sensitive.
		/// </summary>
		public static implicit operator EnclosureObjectType(string s) {
			
			if(_types.ContainsKey(s)) {
				return _types[s];
			} 
			
			throw new System.InvalidCastException("Cannot cast " + s + " to EnclosureObjectType: no type found for " + s);
		}
		
		public static bool operator==(EnclosureObjectType a, EnclosureObjectType b) 
		{
			
			if(((object)a == null) || ((object)b == null)) 
			{ 
				return false; 
			}
			
			return a.Equals(b);
			
		}
		
		/// <summary>
		/// Compares the raw string against TypeString without going through the registry, so an
		/// unregistered string just gives false.
		/// </summary>
		public static bool operator==(EnclosureObjectType a, string b) 
		{
			
			if(((object)a == null) || (b == null)) 
			{ 
				return false; 
			}
			
			return a.TypeString.Equals(b);
			
		}
		
		public static bool operator!=(EnclosureObjectType a, EnclosureObjectType b) 
		{
			return !(a == b);
		}
		
		/// <summary>
		/// A null on either side makes == false, so this returns true.
		/// </summary>
		public static bool operator!=(EnclosureObjectType a, string b) 
		{
			return !(a == b);
		}
	}
}
