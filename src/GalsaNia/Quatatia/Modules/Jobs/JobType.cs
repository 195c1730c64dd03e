/*
 * A closed set of job kinds, held as singleton instances keyed by string id and built once in the
 * static constructor. Equality is by reference, and the explicit string cast returns these same
 * instances. Values parsed from strings therefore compare equal to the static properties.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Jobs {
	public class JobType {
		private string _id;

		public static JobType Gardening { get; private set; }
		public static JobType AnimalKeeping { get; private set; }
		public static JobType TrashCollecting { get; private set; }
		public static JobType Cashier { get; private set; }
		public static JobType Enclosures { get; private set; }
		public static JobType Food { get; private set; }
		public static JobType Decorations { get; private set; }
		public static JobType Souvenirs { get; private set; }
		public static JobType Toilets { get; private set; }
		public static JobType Wastebins { get; private set; }

		private static Dictionary<string, JobType> _types;

		//Registry in form of singletons
		static JobType() {
			_types = new Dictionary<string, JobType>();
			Gardening = Add("plant");
			AnimalKeeping = Add("care");
			TrashCollecting = Add("trash");
			Cashier = Add("cashier");
			Enclosures = Add("enclosures");
			Food = Add("food");
			Decorations = Add("decorations");
			Souvenirs = Add("souvenirs");
			Toilets = Add("toilets");
			Wastebins = Add("wastebins");
		}
		
		private JobType(string id) {
			_id = id;
		}

		public override string ToString() {
			return _id;
		}

		/// <summary>
		/// Dictionary.Add throws on a repeated id, so two entries sharing an id would make the
		/// static constructor fail.
		/// </summary>
		private static JobType Add(string type) {
			var val = new JobType(type);
			_types.Add(type, val);
			return val;
		}
		
		//Casting method to be used for parsing from data files and messages
		public static explicit operator JobType(string s) {
			// Lookup is case-sensitive. Unknown ids raise InvalidCastException rather than
			// yielding null.
			if (!_types.ContainsKey(s)) {
				throw new InvalidCastException("Cannot cast " + s + " to JobType!");
			}
			
			return _types[s];
		}
	}
}
