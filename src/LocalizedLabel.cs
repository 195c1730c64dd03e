/*
 * Keeps a UILabel's text localized through the localization service, passing named parameters
 * built from the serialized Parameters list. Awake resolves the service and the label, then
 * refreshes once. UpdateParams changes or adds one parameter and then refreshes again.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocaParameter {
	public string key;
	public string defaultValue;
	public LocaParameter (string key, string defaultValue) {
		this.key = key;
		this.defaultValue = defaultValue;
	}
}

public class LocalizedLabel : MonoBehaviour {
	private ILocalization _loca;
	private UILabel _label;
	public List<LocaParameter> Parameters;

	private void Awake() {
		_loca = ServiceLocator.Instance.GetService<ILocalization>();
		_label = GetComponent<UILabel>();
		
		RefreshTranslation ();
	}

	public void RefreshTranslation() {
		_loca.GetStringLazyInit(_label, label => label.text,
		                        _label.text, convertParamsToDict());
	}

	private Dictionary<string, string> convertParamsToDict() {
		// Returns null, not an empty dictionary, when there are no parameters. A repeated key
		// throws from Dictionary.Add.
		Dictionary<string, string> locaParams = null;
		
		if (Parameters != null && Parameters.Count > 0) {
			locaParams = new Dictionary<string, string>(); 
			foreach (var param in Parameters) {
				string val = param.defaultValue;
				locaParams.Add(param.key, val);
			}
		}

		return locaParams;
	}

	public void UpdateParams(string key, string value) {
		var updated = false;
		// Every entry with a matching key is updated, and a new entry is appended only when none
		// matched.
		foreach (var param in Parameters) {
			if (param.key == key) {
				param.defaultValue = value;
				updated = true;
			}
		}
		if (!updated) {
			var newParam = new LocaParameter(key, value);
			Parameters.Add (newParam);
		}
		RefreshTranslation ();
	}
}
