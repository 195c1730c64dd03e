/*
 * Searches the ancestors, nearest first, for a component of type T, skipping the caller's own
 * object, and returns null once the root is passed.
 */
using UnityEngine;

public static class ComponentExtensions 
{
	public static T GetComponentInParents<T> (this Component @this) where T: Component {
		var parent = @this.transform.parent;
		if (parent == null) {
			return null;
		}

		var res = parent.GetComponent<T>();
		if (res == null) {
			res = parent.GetComponentInParents<T>();
		}
		return res;
	}
}
