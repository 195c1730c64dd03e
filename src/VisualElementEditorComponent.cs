/*
 * Edits one visual element definition and writes it into an XML element. The offset and scale
 * setters update the definition and then refresh the VisualElementComponent on the same
 * GameObject, so the change shows at once. Save hands off to the enclosing
 * GameObjectComponentEditorComponent, which rewrites the whole manifest entry. When selected, it
 * draws the owning entity's cells and marks this element's cell in red.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using System.Globalization;

public class VisualElementEditorComponent : MonoBehaviour
{
	private VisualElementDefinition _subject;

	private static readonly string[] _types = new string[] { "image", "movieclip", "prefab", "colored" };

	public VisualElementDefinition Subject
	{
		set
		{
			_subject = value;
		}
	}

	public int XOffset
	{
		get
		{
			return _subject.offsetX;
		}

		set
		{
			_subject.offsetX = value;

			RefreshComponent();
		}
	}

	public int YOffset
	{
		get
		{
			return _subject.offsetY;
		}

		set
		{
			_subject.offsetY = value;

			RefreshComponent();
		}
	}

	public float Scale
	{
		get
		{
			return _subject.scale;
		}
		set
		{
			_subject.scale = value;

			RefreshComponent();
		}
	}

	public string Suffix
	{
		get
		{
			return _subject.suffix ?? String.Empty;
		}

		set
		{
			_subject.suffix = value;
		}
	}

	public string Type
	{
		get
		{
			return _subject.type;
		}
		set
		{
			_subject.type = value;
		}
	}

	public Cell Cell
	{
		get
		{
			return _subject.cell;
		}

		set
		{
			_subject.cell = value;
		}
	}

	private void RefreshComponent()
	{
		this.transform.GetComponent<VisualElementComponent>().Refresh();
	}

	/// <summary>
	/// 4 поддерживаемых типов графики
	/// </summary>
	public static IEnumerable<string> Types
	{
		get
		{
			return _types;
		}
	}

	public void ApplyTo(XmlElement element)
	{
		//Первичные, те,которые есть в любом типе виджета
		element.SetAttribute("cellX", Cell.X.ToString(CultureInfo.InvariantCulture));
		element.SetAttribute("cellY", Cell.Y.ToString(CultureInfo.InvariantCulture));

		// The graphic child is the first child whose name exactly matches one of the four type
		// names. If there is none, a child named after Type is appended.
		XmlElement imageElement = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(each => _types.Contains(each.Name)) ??
		                          (XmlElement) element.AppendChild(element.OwnerDocument.CreateElement(Type));

		// A type change replaces the child with a new empty one placed first, so any attributes of
		// the old graphic that are not written below are lost.
		if (imageElement.Name != Type)
		{
			element.RemoveChild(imageElement);
			imageElement = (XmlElement) element.PrependChild(element.OwnerDocument.CreateElement(Type));
		}

		// Default values are omitted: a scale of 1 and an empty or null suffix remove their
		// attributes, while offsets are always written.
		if (Scale == 1)
		{
			imageElement.RemoveAttribute("scale");
		}
		else
		{
			// Invariant culture writes a value such as 0.5 as "0.5" under any locale, never "0,5".
			imageElement.SetAttribute("scale", Scale.ToString(CultureInfo.InvariantCulture));
		}

		if (Suffix == string.Empty)
		{
			imageElement.RemoveAttribute("suffix");
		}
		else
		{
			imageElement.SetAttribute("suffix", Suffix);
		}

		imageElement.SetAttribute("offsetX", XOffset.ToString(CultureInfo.InvariantCulture));
		imageElement.SetAttribute("offsetY", YOffset.ToString(CultureInfo.InvariantCulture));
	}

	public void Save()
	{
		transform.GetComponentInParents<GameObjectComponentEditorComponent>().Save();
	}


	public void OnDrawGizmosSelected()
	{
		GameEntityEditorComponent entityEditor = transform.GetComponentInParents<GameEntityEditorComponent>();

		if (entityEditor == null)
		{
			return;
		}
		entityEditor.OnDrawGizmosSelected();

		Cell parentOffset = entityEditor.Position;
		Cell objectOffset = transform.GetComponentInParents<VisualObjectEditorComponent>().GetLocalOffset();

		// The absolute cell is the sum of three offsets. For example, object (1, -2) + entity (10,
		// 5) + element (0, 1) = (11, 4).
		Cell position = Cell.GetCell(objectOffset.X + parentOffset.X + _subject.cell.X, objectOffset.Y + parentOffset.Y + _subject.cell.Y);
		Color color = new Color(1, 0, 0, 0.5f);

		position.DrawGizmo(color, true);
	}
}
