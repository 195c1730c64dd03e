/*
 * Edits one visual object definition. It writes the object's id to an XML visualobject element and
 * has every VisualElementEditorComponent below it fill the element children. It also supplies the
 * object's cell offset, used when drawing element gizmos, and forwards Save to the enclosing
 * component editor.
 */
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Park;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;
using GalsaNia.Core.Game;

public class VisualObjectEditorComponent : MonoBehaviour
{
	private VisualObjectDefinition _subject;

	public VisualObjectDefinition Subject
	{
		set
		{
			_subject = value;
		}
	}

	public string Id
	{
		get
		{
			return _subject.id;
		}
		set
		{
			_subject.id = value;
		}
	}

	public void ApplyTo(XmlElement element)
	{
		element.SetAttribute("id", Id);

		ApplyVisualElements(element);
	}

	private void ApplyVisualElements(XmlElement element)
	{
		List<XmlElement> nodes = element.ChildNodes.OfType<XmlElement>().Where(IsElementNode).ToList();
		List<VisualElementEditorComponent> components = transform.GetComponentsInChildren<VisualElementEditorComponent>().ToList();

		// With equal counts, existing element nodes are updated in place, pairing the i-th
		// component in hierarchy order with the i-th node in document order. Otherwise all nodes
		// are deleted and rebuilt, losing any attributes that ApplyTo does not write.
		if (components.Count == nodes.Count)
		{
			RenewElements(nodes, components);
		}
		else
		{
			RecreateElements(element, components);
		}
	}

	private void RecreateElements(XmlElement element, List<VisualElementEditorComponent> elements)
	{
		foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>().Where(IsElementNode).ToArray())
		{
			element.RemoveChild(node);
		}

		foreach (VisualElementEditorComponent each in elements)
		{
			XmlElement newElement = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement("element"));
			each.ApplyTo(newElement);
		}
	}

	private void RenewElements(List<XmlElement> nodes, List<VisualElementEditorComponent> elemenmts)
	{
		if (nodes.Count != elemenmts.Count)
		{
			throw new ArgumentException();
		}

		for (int i = 0; i < elemenmts.Count; i++)
		{
			elemenmts[i].ApplyTo(nodes[i]);
		}
	}

	private static bool IsElementNode(XmlElement each)
	{
		return each.Name.ToUpperInvariant() == "ELEMENT";
	}

	public void Save()
	{
		transform.GetComponentInParents<GameObjectComponentEditorComponent>().Save();
	}

	public Cell GetLocalOffset()
	{
		// Local x maps to cell X and negated local z to cell Y, each rounded. For example, (2.4,
		// 0, 3.6) gives (2, -4).
		return Cell.GetCell(Mathf.RoundToInt(transform.localPosition.x), -Mathf.RoundToInt(transform.localPosition.z));
	}
}
