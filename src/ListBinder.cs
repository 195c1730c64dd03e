/*
 * Binder holding a text string and a prefab reference; its Awake does nothing.
 */
using UnityEngine;
using GalsaNia.Core.Utils;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using System.Reflection;
using GalsaNia.Core.Messages;

public class ListBinder: Binder
{
	
	public string text;
	public GameObject Prefab;

    
    void Awake()
    {
    }
    
}
