/*
 * Searches all descendants depth-first and returns the first transform with the given name in
 * child order, or null.
 */
using UnityEngine;

public static class TransformDeepChildExtension
{
	public static Transform FindDeepChild(this Transform aParent, string aName)
	{
		foreach(Transform child in aParent)
		{
			// The parent itself is never tested. Each child is checked before its own subtree is
			// searched.
			if(child.name == aName )
				return child;
			Transform result = child.FindDeepChild(aName);
			if (result != null)
				return result;
		}
		return null;
	}
}
