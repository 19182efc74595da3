// Stand-in for the NGUI UI kit: NGUITools (adding a prefab's copy under a parent) and UICamera
// (the raycast hit of the current tap, which the host sets).
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Instantiates the prefab (the copy's Awake runs inside Instantiate), puts it under the parent
	/// at zero local position, no rotation and unit scale, on the parent's layer, and returns it.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

/// <summary>The UI's event camera.</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The raycast hit of the current tap (set by the host before it delivers the tap).</summary>
	public static RaycastHit lastHit;
}
