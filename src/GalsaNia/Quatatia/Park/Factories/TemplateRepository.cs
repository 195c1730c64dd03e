/*
 * Holds one list of templates and looks them up by id, card id or game_object_type, each lookup
 * returning the first match or null. The list stays null until SetTemplates runs, so lookups
 * before then throw. Later SetTemplates calls merge by id instead of replacing the list.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Park.Factories
{
	public class TemplateRepository<TTemplate> where TTemplate : VOParkObjectTemplate
	{
		protected List<TTemplate> templates;

		public TTemplate GetTemplate(int id)
		{
			foreach (TTemplate template in templates)
			{
				if (template.id == id)
				{
					return template;
				}
			}
			return null;
		}

		public IEnumerable<TTemplate> GetTemplates()
		{
			return templates;
		}

		public TTemplate GetTemplate(string name)
		{
			return templates.FirstOrDefault((TTemplate each) => each.game_object_type == name);
		}

		public TTemplate GetTemplateByCardID(int cardID)
		{
			foreach (TTemplate template in templates)
			{
				if (template.card_id == cardID)
				{
					return template;
				}
			}
			return null;
		}

		public TTemplate GetTemplateByType(string gameObjectType)
		{
			foreach (TTemplate template in templates)
			{
				if (template.game_object_type.Equals(gameObjectType))
				{
					return template;
				}
			}
			return null;
		}

		internal void SetTemplates(IEnumerable<TTemplate> newTemplates)
		{
			if (templates == null || templates.Count == 0)
			{
				templates = newTemplates.ToList();
			}
			else
			{
				UpdateOrExtendTemplates(templates, newTemplates);
			}
		}

		internal void ClearTemplates()
		{
			if (templates != null)
			{
				templates.Clear();
			}
		}

		private void UpdateOrExtendTemplates(List<TTemplate> oldTemplates, IEnumerable<TTemplate> newTemplates)
		{
			// Merges by id. For example, with old ids 1 and 2 and new ids 2 and 3, template 2 is
			// updated in place through Reflection.CopyProperties, 1 is removed and 3 is appended,
			// leaving 2 and 3.
			var updatedTemplates = new List<TTemplate>();
			foreach (TTemplate template in oldTemplates)
			{
				TTemplate newTemplate = newTemplates.FirstOrDefault(t => t.id == template.id);
				if (newTemplate != null)
				{
					Reflection.CopyProperties(newTemplate, template);
					updatedTemplates.Add(template);
				}
			}
			oldTemplates.RemoveAll(t => newTemplates.FirstOrDefault(u => u.id == t.id) == null);
			// Only new templates whose id matched no old one are appended, so updated entries stay
			// the same objects already in the list.
			IEnumerable<TTemplate> outsContents = newTemplates.Where(t => updatedTemplates.FirstOrDefault(u => u.id == t.id) == null);
			oldTemplates.AddRange(outsContents);
		}
	}
}
