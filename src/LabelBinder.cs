/*
 * Binder that looks up the UILabel on its own object in Awake and holds a text field.
 */
using UnityEngine;
using GalsaNia.Core.Utils;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using System.Reflection;
using GalsaNia.Core.Messages;

public class LabelBinder: Binder
{
    UILabel label;

    public string text;

    void Awake()
    {
        label = GetComponent<UILabel>();
    }
    
}
