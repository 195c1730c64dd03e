/*
 * Keeps a fixed registry of named decoration kinds, created once in the static constructor and
 * looked up by string through the implicit conversion. Instances can only be made through Add, so
 * each name maps to one shared object. Equals, GetHashCode and the == operators all compare by
 * TypeString.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park {
	public class DecorationType {

		/// <summary>
		/// Name-to-instance map filled by Add; the implicit string conversion reads from it.
		/// </summary>
		private static Dictionary<string,DecorationType> _types;

		private DecorationType(string type) 
		{
			TypeString = type;
		}

		static DecorationType() 
		{
			_types = new Dictionary<string, DecorationType>();

			PLANT = Add("plant");
			OBJECT = Add("object");
		}
		
		public static DecorationType PLANT { get; private set; }
		public static DecorationType OBJECT { get; private set; }

		public string TypeString {get; private set;}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the name is already registered.
		/// </summary>
		protected static DecorationType Add(string type) {
			DecorationType ret = new DecorationType(type);
			_types.Add(type, ret);
			return ret;
		}
		
		public override bool Equals (object obj)
		{
			if (obj is DecorationType) {
				DecorationType dc = (DecorationType)obj;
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
		/// Unknown names throw InvalidCastException, and a null string makes the dictionary lookup
		/// throw.
		/// </summary>
		public static implicit operator DecorationType(string s) {
			
			if(_types.ContainsKey(s)) {
				return _types[s];
			} 
			
			throw new System.InvalidCastException("Cannot cast " + s + " to DecorationType: no type found for " + s);
		}

		public static bool operator==(DecorationType a, DecorationType b) 
		{
			
			// If either operand is null, including both, the result is false.
			if(((object)a == null) || ((object)b == null)) 
			{ 
				return false; 
			}
			
			return a.Equals(b);
			
		}

		public static bool operator==(DecorationType a, string b) 
		{
			
			if(((object)a == null) || (b == null)) 
			{ 
				return false; 
			}
			
			return a.TypeString.Equals(b);
			
		}

		public static bool operator!=(DecorationType a, DecorationType b) 
		{
			return !(a == b);
		}
		
		public static bool operator!=(DecorationType a, string b) 
		{
			return !(a == b);
		}
	}
}
