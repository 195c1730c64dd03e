/*
 * Holds a placed building's state and reads it from JSON. VOBuilding exposes its completion and
 * acceleration times through the IConstructionData members and derives UnderConstruction and
 * MayAccelerate by comparing those times with the local clock. VOBuildingConverter fills it token
 * by token, keyed on the last property name seen, accepting most values either quoted or unquoted.
 */
using System;
using System.Globalization;

using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.ValueObjects{
    /// <summary>
    /// The attribute routes Newtonsoft deserialization of this type through VOBuildingConverter
    /// below.
    /// </summary>
    [JsonConverter(typeof(VOBuildingConverter))]
    public class VOBuilding : VOParkObject, IConstructionData
    {
		public VOBuilding(){}
		
		public DeltaTime completion_delta_time {get; set;}
		
		public int building_id {get; set;}
		
		public float money {get; set;}
		
		public DeltaTime next_acc_delta_time {get; set;}
		
		public float fillage {get;set;}

        /// <summary>
        /// Stays null unless the JSON supplies a number for it.
        /// </summary>
        public int? enclosure_building_instance_id { get; set; }

        public override int TemplateId
        {
            get { return building_id; }
        }

        /// <summary>
        /// CompletionTime and AccelerationTime read and write the same properties the JSON fills,
        /// so setting CompletionTime changes completion_delta_time.
        /// </summary>
        public DeltaTime CompletionTime
        {
            get { return completion_delta_time; }
            set { completion_delta_time = value; }
        }

        public DeltaTime AccelerationTime
        {
            get { return next_acc_delta_time; }
            set { next_acc_delta_time = value; }
        }

        /// <summary>
        /// Fixed at 600 for every building, independent of any template.
        /// </summary>
        public int AccelerationBonus
        {
            get { return 600; }
        }
        
        public int AccelerationInterval
        {
            get { return 600; }
        }

        public bool UnderConstruction
        {
            // True only while a completion time exists and lies after DateTime.Now; with no time
            // set it returns false.
            get { return this.CompletionTime != null && this.CompletionTime.DateTime > DateTime.Now; }
        }

        public bool MayAccelerate
        {
            // True once an acceleration time exists and has been reached; unlike
            // UnderConstruction, the equal instant already counts.
            get { return this.AccelerationTime != null && this.AccelerationTime.DateTime <= DateTime.Now; }
        }
    }
    
	public class VOBuildingConverter : JsonCreationConverter<VOBuilding>
    {
		public VOBuildingConverter () {}
		
		protected override VOBuilding Create (Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			return new VOBuilding ();
		}
		
		/// <summary>
		/// Advances the reader before looking at any token and uses neither existingValue nor
		/// serializer, so each call returns a new instance.
		/// </summary>
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VOBuilding voInstance = new VOBuilding ();
			string currentPropertyName = string.Empty;
			
			while (reader.Read ()) {
				if (reader.Value != null) {
					if (reader.TokenType == JsonToken.PropertyName) {
						currentPropertyName = reader.Value.ToString ();
					}
					
					if (reader.TokenType == JsonToken.String) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_x") {
							voInstance.cell_x = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_y") {
							voInstance.cell_y = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "flipped") {
							// Quoted flipped is true only for exactly "1"; "0", "true" or anything
							// else gives false.
							voInstance.flipped = reader.Value.ToString () == "1";
						} else if (currentPropertyName == "completion_delta_time") {
							// A quoted time that is not an integer, such as "" or "1.5", fails
							// TryParse and leaves the time null instead of throwing.
							int seconds = 0;
							string value = (string)reader.Value;
							bool isNumber = int.TryParse (value, out seconds);
							if (isNumber) {
								voInstance.completion_delta_time = new DeltaTime (seconds);
							}
						} else if (currentPropertyName == "next_acc_delta_time") {
							int seconds = 0;
							string value = (string)reader.Value;
							bool isNumber = int.TryParse (value, out seconds);
							if (isNumber) {
								voInstance.next_acc_delta_time = new DeltaTime (seconds);
							}
						} else if (currentPropertyName == "building_id") {
							voInstance.building_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "money") {
							voInstance.money = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "fillage") {
							voInstance.fillage = float.Parse (reader.Value.ToString (), CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "enclosure_building_instance_id") {
							voInstance.enclosure_building_instance_id = int.Parse (reader.Value.ToString ());
						}
					}
					
					if (reader.TokenType == JsonToken.Integer) {
						if (currentPropertyName == "id") {
							voInstance.id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_x") {
							voInstance.cell_x = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "cell_y") {
							voInstance.cell_y = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "flipped") {
							voInstance.flipped = reader.Value.ToString () == "1";
						} else if (currentPropertyName == "completion_delta_time") {
							// Convert.ToInt32 turns the reader's whole number into an int for
							// DeltaTime; a value outside int range throws OverflowException.
							voInstance.completion_delta_time = new DeltaTime (Convert.ToInt32 (reader.Value));
						} else if (currentPropertyName == "next_acc_delta_time") {
							voInstance.next_acc_delta_time = new DeltaTime (Convert.ToInt32 (reader.Value));
						} else if (currentPropertyName == "building_id") {
							voInstance.building_id = int.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "money") {
							// Whole-number money and fillage are converted straight from the
							// numeric value, so 250 becomes 250f.
							voInstance.money = Convert.ToSingle (reader.Value, CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "fillage") {
							voInstance.fillage = Convert.ToSingle (reader.Value, CultureInfo.InvariantCulture);
						} else if (currentPropertyName == "enclosure_building_instance_id") {
							voInstance.enclosure_building_instance_id = int.Parse (reader.Value.ToString ());
						}
					}
					
					if (reader.TokenType == JsonToken.Float) {
						if (currentPropertyName == "money") {
							voInstance.money = float.Parse (reader.Value.ToString ());
						} else if (currentPropertyName == "fillage") {
							voInstance.fillage = float.Parse (reader.Value.ToString ());
						}
					}

					// JSON true or false sets flipped; the value's text "True" or "False" is what
					// bool.Parse accepts.
					if (reader.TokenType == JsonToken.Boolean) {
						if (currentPropertyName == "flipped") {
							voInstance.flipped = bool.Parse (reader.Value.ToString ());
						}
					}
				}
				
				// Stops at the first EndObject and leaves the reader on it, so anything after this
				// object's closing brace is left for the caller.
				if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}
			return voInstance;
		}
	}
}
