/*
 * Holds the fields of an attachment template as read by VOAttachementTemplateConverter, and merges
 * a fresh set of templates into an existing list keyed by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.ValueObjects
{
    [Serializable]
    [JsonObject, JsonConverter(typeof(VOAttachementTemplateConverter))]
	public class VOAttachementTemplate
	{
		public VOAttachementTemplate ()
		{
		}

        public int id { get; set; }

        public int card_id { get; set; }

        public uint type_flags { get; set; }

        public int width { get; set; }

        public int height { get; set; }

        public string ground_type { get; set; }

        public string attachment_type { get; set; }


        /// <summary>
        /// Example: old ids {1,2} merged with new ids {2,3} keeps template 2 as the same object
        /// after passing it to Reflection.CopyProperties with its match, removes 1 and appends the
        /// new 3. Each old template is matched with the first new one of its id, and a new id that
        /// was matched is not appended again.
        /// </summary>
        public static void UpdateOrExtendTemplates(List<VOAttachementTemplate> oldTemplates, IEnumerable<VOAttachementTemplate> newTemplates)
        {
            var updatedTemplates = new List<VOAttachementTemplate>();
            foreach (var template in oldTemplates)
            {
                var newValue = (from t in newTemplates where (t.id == template.id) select t).FirstOrDefault();
                if (newValue != null)
                {
                    Reflection.CopyProperties(newValue, template);
                    updatedTemplates.Add(template);
                }
            }
            oldTemplates.RemoveAll((t) => 
                {
                    var item = (from u in newTemplates where (u.id == t.id) select u).FirstOrDefault();
                    return null == item;
                });
            var newValues = from t in newTemplates where (from u in updatedTemplates where u.id == t.id select u).FirstOrDefault() == null select t;
            oldTemplates.AddRange(newValues);
        }
    }
}
