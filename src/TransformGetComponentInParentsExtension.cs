/*
 * Walks up from the parent to the root and returns the first component of type T found, or the
 * default value.
 */
using UnityEngine;

public static class TransformGetComponentInParentsExtension
{
	public static T GetComponentInParents<T>(this Transform aChild)
	{
		// The loop moves to the parent before checking, so a component on aChild itself is never
		// returned.
		Transform t = aChild;
		T result = default(T);
		
		while((t = t.parent) != null) {
				result = t.GetComponent<T>();
				if (result != null)
					return result;
		}
		return result;
	}
}
