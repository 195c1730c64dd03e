/*
 * Holds one animal placed in the park as read from the server, with three INeedData views that
 * read and write its food, care and fun values directly. Json.NET reads go through
 * VOAnimalConverter, which walks the tokens by hand, remembers the last property name and sets the
 * matching field from string, integer, float or boolean tokens. A value is accepted whether it
 * arrives quoted or as a number. Unknown property names and JSON nulls are skipped, leaving those
 * fields at their defaults.
 */
using System;
using System.Globalization;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park.EntityModules;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Routes Json.NET reads of this type through the converter below, so the JsonProperty names on
    /// members do not decide the mapping when reading.
    /// </summary>
    [JsonConverter(typeof (VOAnimalConverter))]
    public class VOAnimal : VOParkObject, IBabyData
    {
        public int animal_id { get; set; }
        public int? enclosure_instance_id { get; set; }
        /// <summary>
        /// These are the live need values; the FoodData, CareData and FunData views write straight
        /// into them.
        /// </summary>
        public float current_food { get; set; }
        public float current_care { get; set; }
        public float current_fun { get; set; }

        /// <summary>
        /// Maps to animal_id, which is distinct from the per-instance id the converter also reads.
        /// </summary>
        public override int TemplateId
        {
            get { return animal_id; }
        }

        [JsonProperty("adult_date")] public DateTime? AdultDate { get; set; }
        public int? adult_date_delta { get; set; }
        public DateTime? born { get; set; }

        /// <summary>
        /// Write-only: the string goes through AnimalGender's implicit conversion, so "male" and
        /// "female" yield the shared instances and any other text throws InvalidCastException
        /// during reading.
        /// </summary>
        [JsonProperty("gender")] public String gender_server
        {
            set { _gender = (AnimalGender) value; }
        }

        public string name { get; set; }
        public int? enclosure_building_instance_id { get; set; }

        public INeedData FoodData { get; private set; }
        public INeedData CareData { get; private set; }
        public INeedData FunData { get; private set; }

        /// <summary>
        /// Each view wraps this object, so the views and these fields stay in step for the object's
        /// whole life.
        /// </summary>
        public VOAnimal()
        {
            FoodData = new FoodData(this);
            FunData = new FunData(this);
            CareData = new CareData(this);
        }

        private AnimalGender _gender;

        /// <summary>
        /// Settable directly as well, bypassing the string conversion used for server data.
        /// </summary>
        public AnimalGender Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }
    }

    public class VOAnimalConverter : JsonCreationConverter<VOAnimal>
    {
        /// <summary>
        /// Only supplies an empty VOAnimal; ReadJson does its own reading and does not call this.
        /// </summary>
        protected override VOAnimal Create(Type objectType, JObject jObject)
        {
            return new VOAnimal();
        }

        /// <summary>
        /// existingValue and serializer are ignored and a new VOAnimal is filled every time. The
        /// loop reads token by token from just after the opening brace, and each value token is
        /// assigned to the property named just before it.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            VOAnimal animal = new VOAnimal();

            // Starts empty, so a value token before any property name matches no branch.
            string current = String.Empty;
            while (reader.Read())
            {
                // Skips tokens without a value, such as StartObject and JSON null, so a null
                // enclosure_instance_id stays null.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        current = reader.Value.ToString();
                    }
                    // Quoted numbers are parsed from text, so "12" reads like 12; Int32.Parse
                    // throws FormatException on non-numeric text and OverflowException beyond the
                    // int range.
                    if (reader.TokenType == JsonToken.String)
                    {
                        if (current == "id")
                        {
                            animal.id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "cell_x")
                        {
                            animal.cell_x = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "cell_y")
                        {
                            animal.cell_y = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "flipped")
                        {
                            // Only the exact text "1" counts as true; "0", "true" or any other
                            // text reads as false.
                            animal.flipped = reader.Value.ToString() == "1" ? true : false;
                        }
                        else if (current == "animal_id")
                        {
                            animal.animal_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "enclosure_instance_id")
                        {
                            animal.enclosure_instance_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "current_food")
                        {
                            // float.Parse uses the invariant culture, so "0.5" reads the same
                            // whatever the device's decimal separator.
                            animal.current_food = float.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
                        }
                        else if (current == "current_care")
                        {
                            animal.current_care = float.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
                        }
                        else if (current == "current_fun")
                        {
                            animal.current_fun = float.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
                        }
                        else if (current == "adult_date")
                        {
                            animal.AdultDate = DateTime.Parse(reader.Value.ToString());
                        }
                        else if (current == "adult_date_delta")
                        {
                            animal.adult_date_delta = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "born")
                        {
                            animal.born = DateTime.Parse(reader.Value.ToString());
                        }
                        else if (current == "gender")
                        {
                            animal.gender_server = reader.Value.ToString();
                        }
                        else if (current == "name")
                        {
                            animal.name = reader.Value.ToString();
                        }
                        else if (current == "enclosure_building_instance_id")
                        {
                            animal.enclosure_building_instance_id = Int32.Parse(reader.Value.ToString());
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Json.NET gives unquoted integers as 64-bit values, which are turned into
                        // text and parsed back, so values outside the int range throw
                        // OverflowException; gender and name have no integer case and are ignored
                        // here.
                        if (current == "id")
                        {
                            animal.id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "cell_x")
                        {
                            animal.cell_x = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "cell_y")
                        {
                            animal.cell_y = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "flipped")
                        {
                            // An integer 1 becomes the text "1" and reads as true; 0 or any other
                            // number reads as false.
                            animal.flipped = reader.Value.ToString() == "1" ? true : false;
                        }
                        else if (current == "animal_id")
                        {
                            animal.animal_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "enclosure_instance_id")
                        {
                            animal.enclosure_instance_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "current_food")
                        {
                            // Converts the integer straight to a float, so a food value sent as 1
                            // becomes 1.0.
                            animal.current_food = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                        }
                        else if (current == "current_care")
                        {
                            animal.current_care = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                        }
                        else if (current == "current_fun")
                        {
                            animal.current_fun = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                        }
                        else if (current == "adult_date")
                        {
                            animal.AdultDate = DateTime.Parse(reader.Value.ToString());
                        }
                        else if (current == "adult_date_delta")
                        {
                            animal.adult_date_delta = Int32.Parse(reader.Value.ToString());
                        }
                        else if (current == "born")
                        {
                            animal.born = DateTime.Parse(reader.Value.ToString());
                        }
                        else if (current == "enclosure_building_instance_id")
                        {
                            animal.enclosure_building_instance_id = Int32.Parse(reader.Value.ToString());
                        }
                    }
                    else if (reader.TokenType == JsonToken.Float)
                    {
                        // An integer token such as current_food given as 1 rather than 1.0 is
                        // handled in the integer branch.
                        if (current == "current_food")
                        {
                            animal.current_food = float.Parse(reader.Value.ToString());
                        }
                        if (current == "current_care")
                        {
                            animal.current_care = float.Parse(reader.Value.ToString());
                        }
                        if (current == "current_fun")
                        {
                            animal.current_fun = float.Parse(reader.Value.ToString());
                        }
                    }
                    else if (reader.TokenType == JsonToken.Boolean)
                    {
                        // The token's text is "True" or "False", which Boolean.Parse reads back.
                        if (current == "flipped")
                        {
                            animal.flipped = Boolean.Parse(reader.Value.ToString());
                        }
                    }
                }
                // Checked outside the value test because EndObject carries no value; the loop
                // stops at the first end-of-object token and leaves the reader on it.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            // If the input ends before an end-of-object token, Read returns false and the partly
            // filled animal is returned.
            return animal;
        }
    }
}
