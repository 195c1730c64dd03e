/*
 * Defines the enclosure template and its JSON converter, which walks tokens the same way as the
 * enclosure-object converters. The converter fills id, card_id, game_object_type, enclosure_types
 * and free_space, taking numbers from either quoted or unquoted values. It never assigns
 * AttachmentTemplate, so that property stays null after reading. Reading stops at the first
 * EndObject token.
 */
#region using

using Newtonsoft.Json;
using UnityEngine;
using System;

#endregion

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Value Object representing the Client-Sided Table of Enclosures
    /// </summary>
    [JsonObject]
    [JsonConverter(typeof(VOEnclosureTemplateConverter))]
    [SerializableAttribute]
    public class VOEnclosureTemplate : VOParkObjectTemplate
    {
        /// <summary>
        /// Gets or sets the enclosure types.
        /// </summary>
        /// <value>
        /// The enclosure types.
        /// </value>
        public uint enclosure_types { get; set; }
        /// <summary>
        /// Read from "free_space", e.g. 200 in the converter's documented example.
        /// </summary>
        public int free_space { get; set; }

        /// <summary>
        /// Gets or sets the attachment template.
        /// </summary>
        /// <value>
        /// The attachment template.
        /// </value>
        public VOAttachementTemplate AttachmentTemplate { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Prints the full type name and game_object_type, e.g.
            // "GalsaNia.Quatatia.ValueObjects.VOEnclosureTemplate: X"; when game_object_type is
            // null, nothing follows the colon.
            return string.Format("{0}: {1}", typeof(VOEnclosureTemplate), this.game_object_type);
        }
    }
    /// <summary>
    /// Json-converter for <see cref="VOEnclosureTemplate"/>
    /// </summary>
    public class VOEnclosureTemplateConverter : Helper.JsonCreationConverter<VOEnclosureTemplate>
    {
        /// <summary>
        /// Returns a blank template; ReadJson below builds its own instance and does not call this.
        /// </summary>
        protected override VOEnclosureTemplate Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            return new VOEnclosureTemplate();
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
        ///    {
        ///    1101:
        ///    {
        ///    "id" : 1101,
        ///    "card_id" : -1,
        ///    "enclosure_types" : 1,
        ///    "free_space" : 200
        ///    }
        /// </example>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Values absent from the JSON keep their defaults, and AttachmentTemplate is always
            // null here because no branch assigns it.
            VOEnclosureTemplate enclosureTemplate = new VOEnclosureTemplate();
            string currentProp = string.Empty;
            while (reader.Read())
            {
                // Tokens with no Value, such as StartObject, EndObject and JSON null, assign
                // nothing.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        currentProp = reader.Value.ToString();
                    }
                    if (reader.TokenType == JsonToken.String)
                    {
                        // Quoted numbers are parsed from their text, e.g. "1101" becomes 1101; a
                        // non-numeric string throws FormatException.
                        if (currentProp == "id")
                        {
                            enclosureTemplate.id = Int32.Parse((string)reader.Value);
                        }
                        else if (currentProp == "card_id")
                        {
                            enclosureTemplate.card_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "game_object_type")
                        {
                            // game_object_type is accepted only as a string; an integer value for
                            // it is skipped.
                            enclosureTemplate.game_object_type = reader.Value.ToString();
                        }
                        else if (currentProp == "enclosure_types")
                        {
                            // uint.Parse throws OverflowException on negative text such as "-1".
                            enclosureTemplate.enclosure_types=uint.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "free_space")
                        {
                            enclosureTemplate.free_space=Int32.Parse(reader.Value.ToString());
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Unquoted numbers are converted through their text, so values outside the
                        // int or uint range throw OverflowException.
                        if (currentProp == "id")
                        {
                            enclosureTemplate.id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "card_id")
                        {
                            enclosureTemplate.card_id = Int32.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "enclosure_types")
                        {
                            enclosureTemplate.enclosure_types=uint.Parse(reader.Value.ToString());
                        }
                        else if (currentProp == "free_space")
                        {
                            enclosureTemplate.free_space=Int32.Parse(reader.Value.ToString());
                        }
                    }
                }
                // Stops at the first EndObject at any depth, so only one flat object is read.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
            return enclosureTemplate;
        }
    }
}
