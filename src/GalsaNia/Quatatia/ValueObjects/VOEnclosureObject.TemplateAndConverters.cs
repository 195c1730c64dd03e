/*
 * Defines the enclosure-object template and two JSON converters that build
 * VOEnclosureObjectTemplate and VOEnclosureObject by walking the reader token by token. Each
 * ReadJson creates a fresh instance and remembers the most recent property name. It assigns the
 * next string, integer or (for VOEnclosureObject) boolean value to the matching field. Numbers are
 * parsed from the token's text, so quoted and unquoted numbers both load. Unknown property names
 * are skipped, and reading stops at the first EndObject token.
 */
#region using

using Newtonsoft.Json;
using UnityEngine;
using System;

#endregion

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Value Object representing the Client-Sided Table of the Enclosure-bound Objects
    /// </summary>
    [JsonObject]
    [JsonConverter(typeof(VOEnclosureObjectTemplateConverter))]
    [SerializableAttribute]
    public class VOEnclosureObjectTemplate : VOParkObjectTemplate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VOEnclosureObjectTemplate"/> class.
        /// </summary>
        public VOEnclosureObjectTemplate()
        {
        }

        /// <summary>
        /// Gets or sets the bonus food.
        /// </summary>
        /// <value>
        /// The bonus food.
        /// </value>
        public int bonus_food { get; set; }

        /// <summary>
        /// Gets or sets the bonus fun.
        /// </summary>
        /// <value>
        /// The bonus fun.
        /// </value>
        public int bonus_fun { get; set; }

        /// <summary>
        /// Gets or sets the bonus care.
        /// </summary>
        /// <value>
        /// The bonus care.
        /// </value>
        public int bonus_care { get; set; }

        /// <summary>
        /// Gets or sets the bonus breed.
        /// </summary>
        /// <value>
        /// The bonus breed.
        /// </value>
        public int bonus_breed { get; set; }

        /// <summary>
        /// Gets or sets the allowed enclosure types.
        /// </summary>
        /// <value>
        /// The allowed enclosure types.
        /// </value>
        public uint allowed_enclosure_types { get; set; }

        /// <summary>
        /// Gets or sets the type of the enclosure object.
        /// </summary>
        /// <value>
        /// The type of the enclosure object.
        /// </value>
        public string enclosure_object_type { get; set; }

        /// <summary>
        /// Gets or sets the dimension.
        /// </summary>
        /// <value>
        /// The dimension.
        /// </value>
        public string dimension { get; set; }

        /// <summary>
        /// Gets or sets the allowed type of the enclosure building.
        /// </summary>
        /// <value>
        /// The allowed type of the enclosure building.
        /// </value>
        public uint allowed_enclosure_building_types { get; set; }
    }
    /// <summary>
    /// Json-converter for <see cref="VOEnclosureObjectTemplate"/>
    /// </summary>
    public class VOEnclosureObjectTemplateConverter : Helper.JsonCreationConverter<VOEnclosureObjectTemplate>
    {
        /// <summary>
        /// Returns a blank template; the ReadJson override below builds its own instance and does
        /// not call this method.
        /// </summary>
        protected override VOEnclosureObjectTemplate Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            return new VOEnclosureObjectTemplate();
        }

        /// <summary>
        /// Reads the json.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns></returns>
        /// <example>
        ///    {"1803":
        ///    {
        ///    "id" : 1803,
        ///    "card_id" : -1,
        ///    "dimension" : "1|1",
        ///    "allowed_enclosure_types" : 281,
        ///    "bonus_food" : 3,
        ///    "bonus_fun" : 3,
        ///    "bonus_care" : 2,
        ///    "bonus_breed" : 0
        ///    }
        /// </example>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Fields missing from the JSON keep their defaults: 0 for the numeric fields and null
            // for the strings.
            VOEnclosureObjectTemplate enclosureObjectTemplate = new VOEnclosureObjectTemplate();
            // Holds the last property name read; each value token that follows is matched against
            // it.
            string currentProp = string.Empty;
            // Read advances before the first check, so the token the reader sat on when ReadJson
            // was called, normally StartObject, is never examined.
            while (reader.Read())
            {
                // StartObject, EndObject and JSON null tokens carry no Value and skip assignment,
                // so a null field keeps its default.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        currentProp = reader.Value.ToString();
                    }
                    // Quoted values: numeric fields are parsed from the text, so "bonus_food" :
                    // "3" gives 3, while non-numeric text makes Int32.Parse throw FormatException.
                    if (reader.TokenType == JsonToken.String)
                    {
                        if (currentProp == "id")
                        {
                            // The cast to string holds because a String token's Value is a string.
                            enclosureObjectTemplate.id = Int32.Parse((string)reader.Value);
                        }
                        else if (currentProp == "card_id")
                        {
                            enclosureObjectTemplate.card_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "game_object_type")
                        {
                            // game_object_type is read only from a string token; an integer value
                            // for it matches no branch and is skipped.
                            enclosureObjectTemplate.game_object_type = reader.Value.ToString();
                        }
                        else if (currentProp == "bonus_food")
                        {
                            enclosureObjectTemplate.bonus_food = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "bonus_fun")
                        {
                            enclosureObjectTemplate.bonus_fun = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "bonus_care")
                        {
                            enclosureObjectTemplate.bonus_care=Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "bonus_breed")
                        {
                            enclosureObjectTemplate.bonus_breed=Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "allowed_enclosure_types")
                        {
                            // uint.Parse rejects negative text, so "-1" here throws
                            // OverflowException instead of wrapping.
                            enclosureObjectTemplate.allowed_enclosure_types=uint.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "enclosure_object_type")
                        {
                            enclosureObjectTemplate.enclosure_object_type=reader.Value.ToString();
                        }
                        else if (currentProp == "dimension")
                        {
                            // Stored verbatim without splitting, e.g. "1|1" stays the string
                            // "1|1".
                            enclosureObjectTemplate.dimension=reader.Value.ToString();
                        }
                        else if (currentProp == "allowed_enclosure_building_types")
                        {
                            enclosureObjectTemplate.allowed_enclosure_building_types = uint.Parse(reader.Value.ToString());
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Unquoted numbers: the value goes through ToString and Int32.Parse, so
                        // card_id -1 becomes "-1" and then -1. A number outside the int range
                        // throws OverflowException.
                        if (currentProp == "id")
                        {
                            enclosureObjectTemplate.id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "card_id")
                        {
                            enclosureObjectTemplate.card_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "bonus_food")
                        {
                            enclosureObjectTemplate.bonus_food = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "bonus_fun")
                        {
                            enclosureObjectTemplate.bonus_fun = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "bonus_care")
                        {
                            enclosureObjectTemplate.bonus_care=Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "bonus_breed")
                        {
                            enclosureObjectTemplate.bonus_breed=Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "allowed_enclosure_types")
                        {
                            // For example, 281 in the documented sample is stored unchanged, and a
                            // negative integer throws through uint.Parse.
                            enclosureObjectTemplate.allowed_enclosure_types=uint.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "allowed_enclosure_building_types")
                        {
                            enclosureObjectTemplate.allowed_enclosure_building_types = uint.Parse(reader.Value.ToString());
                        }
                    }
                }
                // Stops at the first EndObject at any depth, leaving the reader on that token, so
                // this converter reads a single flat object.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
            // Also reached if the stream ends before EndObject; the result then holds whatever was
            // assigned so far.
            return enclosureObjectTemplate;
        }
    }

    /// <summary>
    /// Json-converter for <see cref="VOEnclosureObject"/>
    /// </summary>
    public class VOEnclosureObjectConverter : Helper.JsonCreationConverter<VOEnclosureObject>
    {
        /// <summary>
        /// Returns a blank object; ReadJson below creates its own instance and does not go through
        /// this method.
        /// </summary>
        protected override VOEnclosureObject Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            return new VOEnclosureObject();
        }

        /// <summary>
        /// Reads the json.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Properties not present in the JSON keep the defaults of a new VOEnclosureObject.
            VOEnclosureObject vo = new VOEnclosureObject();
            string currentProp = string.Empty;
            // Same walk as the template converter: read a token, remember property names, assign
            // values by the last name seen.
            while (reader.Read())
            {
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        currentProp = reader.Value.ToString();
                    }
                    // Quoted values: numeric fields are parsed from the text, and a non-numeric
                    // string throws FormatException.
                    if (reader.TokenType == JsonToken.String)
                    {
                        if (currentProp == "id")
                        {
                            vo.id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "cell_x")
                        {
                            vo.cell_x = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "cell_y")
                        {
                            vo.cell_y = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "flipped")
                        {
                            // Only the exact text "1" gives true; "0", "true" or "yes" all give
                            // false.
                            vo.flipped = (reader.Value.ToString() == "1");
                        }
                        else if (currentProp == "enclosure_instance_id")
                        {
                            vo.EnclosureInstanceId = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "charges")
                        {
                            vo.Charges = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "enclosure_object_id")
                        {
                            vo.enclosure_object_id = Int32.Parse(reader.Value.ToString());
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Unquoted numbers go through ToString and Int32.Parse, so values beyond
                        // the int range throw OverflowException.
                        if (currentProp == "id")
                        {
                            vo.id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "cell_x")
                        {
                            vo.cell_x = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "cell_y")
                        {
                            vo.cell_y = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "enclosure_instance_id")
                        {
                            vo.EnclosureInstanceId = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "charges")
                        {
                            vo.Charges = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "enclosure_object_id")
                        {
                            vo.enclosure_object_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "flipped")
                        {
                            // A numeric flag: 1 gives true and any other number, such as 0 or 2,
                            // gives false.
                            vo.flipped = (reader.Value.ToString() == "1");
                        }
                    }
                    else if (reader.TokenType == JsonToken.Boolean)
                    {
                        if (currentProp == "flipped")
                        {
                            vo.flipped = Boolean.Parse(reader.Value.ToString());
                        }
                    }
                }
                // Reading ends at the first EndObject, so a nested object inside this one would
                // end the read early.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
            // Also returned when the stream ends without an EndObject, holding whatever was
            // assigned.
            return vo;
        }
    }
}
