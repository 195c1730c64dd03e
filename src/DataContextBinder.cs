/*
 * Binder carrying a property-name string; it adds no behaviour of its own.
 */
using UnityEngine;
using GalsaNia.Core.Utils;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using System.Reflection;
using GalsaNia.Core.Messages;

public class DataContextBinder: Binder
{
	
	public string property;
}
