/*
 * Writes scene edits back into the XML manifests under the backend's public folder. Save loads
 * every XML file there and finds the gamecomponent element whose id matches the edited definition.
 * It overwrites that element's id and type, then reconciles its visualobject children with the
 * VisualObjectEditorComponents below this GameObject, each of which fills its own element. Finally
 * it saves the file in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using System.Xml;
using GalsaNia.Core.Game;

//Тут мы сохраняем GameObject
//Проход по структуре файлов
//когда встречаем id равный который ищем. то ставим туда те данные,которы мы поменяли/добавили
//Сохраняем всё обратно

public class GameObjectComponentEditorComponent : MonoBehaviour
{
	/// <summary>
	/// Set through Subject. Type, Id and Save all read it, so it must be assigned before any of
	/// them is used.
	/// </summary>
	private GameObjectComponentDefinition _subject;

	public GameObjectComponentDefinition Subject
	{
		set
		{
			_subject = value;
		}
	}

	public string Type
	{
		get
		{	return _subject.type;}
		set 
		{	_subject.type = value;}
	}

	public string Id
	{
		get
		{	return _subject.id;}
	}


	public void Save()
	{
		DirectoryInfo current = new DirectoryInfo(Application.dataPath);
		// Goes two levels above Unity's Assets folder, then into backend/public. First throws if
		// either folder is missing.
		current = current.Parent.Parent;
		current = current.GetDirectories().First(each => each.Name == "backend").GetDirectories().First(each => each.Name == "public");

		FileInfo[] xmlFiles = current.GetFiles("*.xml", SearchOption.AllDirectories);
		// A single document is reused. Each Load replaces its content, so comp belongs only to the
		// file loaded in this iteration.
		XmlDocument doc = new XmlDocument();

		bool has = false;

		foreach (FileInfo eachFile in xmlFiles)
		{
			try 
			{
				doc.Load(eachFile.FullName);
			}
			catch
			{
				continue;
			}
			XmlElement root = doc.DocumentElement;

			if (root.Name.ToUpperInvariant() != "MANIFEST")
			{
				continue;
			}

			XmlElement comp;
			if ((comp = SearchGameComponentElement(root, Id)) == null)
			{
				continue;
			}

			// Every manifest that holds the id is rewritten, not just the first one found.
			has = true;

			ApplyTo(comp);

			// Saved back to the file it came from, as UTF-8 without a byte order mark and indented
			// by four spaces.
			using (XmlWriter writer = new XmlTextWriter(new Uri(comp.OwnerDocument.BaseURI).LocalPath, new System.Text.UTF8Encoding(false)) { Indentation = 4, Formatting = Formatting.Indented })
				comp.OwnerDocument.Save(writer);
		}

		if (!has)
		{
			Logger.Log(string.Format("No xml file containing {0} found", Id), LogLevel.Warning);
		}
	}

	private void ApplyTo(XmlElement element)
	{
		element.SetAttribute("id", Id);
		element.SetAttribute("type", Type);

		ApplyVisualObjects(element);
	}

	private void ApplyVisualObjects(XmlElement element)
	{
		// Pairs existing visualobject elements with components by id, then hands out the leftovers
		// in document order. For example, elements a, b, c and components b, x give b to b and a
		// to x, and c is removed at the end.
		List<XmlElement> remained = new List<XmlElement>(element.ChildNodes.OfType<XmlElement>().Where(each => each.Name.ToUpperInvariant() == "VISUALOBJECT"));
		List<XmlElement> delayed = new List<XmlElement>();
		VisualObjectEditorComponent[] visualObjectEditorComponents = transform.GetComponentsInChildren<VisualObjectEditorComponent>();
		// If two elements have an id matching the same component, ToDictionary throws on the
		// duplicate key.
		Dictionary<VisualObjectEditorComponent, XmlElement> pairing = remained.Where(each => visualObjectEditorComponents.Any(eachComponent => eachComponent.Id == each.GetAttribute("id")))
			.ToDictionary(eachXmlElement => visualObjectEditorComponents.FirstOrDefault(each => each.Id == eachXmlElement.GetAttribute("id")));

		remained.RemoveAll(pairing.ContainsValue);

		foreach (VisualObjectEditorComponent eachComponent in visualObjectEditorComponents.Where(each => !pairing.ContainsKey(each)).ToArray())
		{
			XmlElement eachElement;

			if (remained.Any())
			{
				eachElement = remained.First();
				remained.RemoveAt(0);
			}
			else
			{
				eachElement = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement("visualobject"));
				delayed.Add(eachElement);
			}

			pairing.Add(eachComponent, eachElement);
		}

		foreach (VisualObjectEditorComponent eachComponent in visualObjectEditorComponents)
		{
			eachComponent.ApplyTo(pairing[eachComponent]);
		}

		foreach (XmlElement eachDelayed in delayed)
		{
			element.AppendChild(eachDelayed);
		}

		foreach (XmlElement toRemove in remained)
		{
			element.RemoveChild(toRemove);
		}
	}

	private XmlElement SearchGameComponentElement(XmlElement element, string id)
	{
		// Checks the parent before its children, so the first match in document order wins. Tag
		// names are compared case-insensitively and ids exactly.
		if (element.Name.ToUpperInvariant() == "GAMECOMPONENT" && element.GetAttribute("id") == id)
		{
			return element;
		}
		return element.ChildNodes.OfType<XmlElement>().Select(each => SearchGameComponentElement(each, id)).FirstOrDefault(each => each != null);
	}
}
