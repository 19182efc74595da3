/*
 * Returns components of type T found on the direct children, in sibling order.
 */
using UnityEngine;

public static class TransformGetOrderedComponentsInChildrenExtension
{	
	public static T[] GetOrderedComponentsInChildren<T>(this Transform aParent)
	{
		T[] all = aParent.GetComponentsInChildren<T>(false);
		// The array length is the count of matching components on the parent and all active
		// descendants; slots left unfilled keep the default value.
		T[] result = new T[all.Length];
		
		int len = aParent.childCount;
		
		int resultIndex = 0;
		 
		// Only direct children are read, in sibling index order, and grandchildren are skipped.
		for (int i = 0; i < len; i++) {
			Transform child = aParent.GetChild(i);
			
			T component = child.GetComponent<T>();
		
			if (component != null) {
				result[resultIndex] = component;
				resultIndex++;
			}
		}
		
		
		return result;
	}
}
