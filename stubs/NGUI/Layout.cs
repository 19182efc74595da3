// Stand-in for the NGUI UI kit: layout and scrolling (UIGrid, UITable, UIScrollView,
// UICenterOnChild, UIDragScrollView, SpringPanel). Positions follow the engine stand-in's
// transforms (no sizes, no clipping); which child is where and which is centred is kept exactly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays its active children out in cells, in sibling order or sorted by name. Reposition lays
/// them out at once; enabling the grid lays them out on its next Update (then it disables itself).
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells per line before wrapping; 0 keeps one line.</summary>
	public int maxPerLine;

	/// <summary>The active children in layout order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list = list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public int GetIndex(Transform trans) => GetChildList().IndexOf(trans);

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			Vector3 p = list[i].localPosition;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(along * cellWidth, -across * cellHeight, p.z)
				: new Vector3(across * cellWidth, -along * cellHeight, p.z);
		}
	}

	protected void Start() => Reposition();

	protected void Update()
	{
		Reposition();
		enabled = false;
	}
}

/// <summary>A table: setting repositionNow lays it out again on its next Update.</summary>
public class UITable : MonoBehaviour
{
	bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	/// <summary>The rows keep their places: there are no widget sizes to stack them by.</summary>
	public void Reposition() { mReposition = false; }

	protected void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}
}

/// <summary>A scrollable panel. ResetPosition scrolls back to where it started.</summary>
public class UIScrollView : MonoBehaviour
{
	bool mHasStart;
	Vector3 mStartPosition;
	Vector2 mStartClip;

	protected void Awake() => Remember();

	void Remember()
	{
		if (mHasStart) return;
		mHasStart = true;
		mStartPosition = transform.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) mStartClip = panel.clipOffset;
	}

	public void ResetPosition()
	{
		Remember();
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		transform.localPosition = mStartPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = mStartClip;
	}
}

/// <summary>Marks an item that drags its scroll view (nothing to do without touches).</summary>
public class UIDragScrollView : MonoBehaviour { }

/// <summary>
/// Keeps one child of its object centred in the panel above. It centres on being enabled;
/// Recenter keeps the centred child (the first active child when there is none yet) and scrolls
/// back to it; CenterOn makes another child the centred one and springs the panel to it.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;

	GameObject mCenteredObject;

	public GameObject centeredObject => mCenteredObject;

	protected void OnEnable() => Recenter();

	public void Recenter()
	{
		Transform target = mCenteredObject != null ? mCenteredObject.transform : null;
		if (target == null || target.parent != transform || !target.gameObject.activeSelf)
		{
			UIGrid grid = GetComponent<UIGrid>();
			List<Transform> list = grid != null ? grid.GetChildList() : ActiveChildren();
			target = list.Count > 0 ? list[0] : null;
		}
		if (target != null) CenterOn(target);
	}

	List<Transform> ActiveChildren()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeSelf) list.Add(transform.GetChild(i));
		return list;
	}

	public void CenterOn(Transform target)
	{
		if (target == null) return;
		mCenteredObject = target.gameObject;
		UIPanel panel = null;
		for (Transform t = transform; t != null && panel == null; t = t.parent) panel = t.GetComponent<UIPanel>();
		if (panel == null) return;
		Vector3 offset = target.position - panel.transform.position;
		Vector3 p = panel.transform.localPosition;
		SpringPanel.Begin(panel.gameObject, new Vector3(p.x - offset.x, p.y - offset.y, p.z), springStrength);
	}
}

/// <summary>
/// Springs a panel's local position towards a target (a larger strength is faster; 0 or less
/// moves at once), shifting the panel's clip offset the other way as a scroll does.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		if (strength <= 0f) { sp.MoveTo(pos); sp.enabled = false; }
		else sp.enabled = true;
		return sp;
	}

	protected void Update()
	{
		Vector3 p = transform.localPosition;
		float k = 1f - MathF.Exp(-strength * Time.deltaTime);
		Vector3 next = new Vector3(p.x + (target.x - p.x) * k, p.y + (target.y - p.y) * k, p.z + (target.z - p.z) * k);
		float dx = target.x - next.x, dy = target.y - next.y, dz = target.z - next.z;
		bool done = dx * dx + dy * dy + dz * dz < 0.0001f;
		MoveTo(done ? target : next);
		if (done) enabled = false;
	}

	void MoveTo(Vector3 pos)
	{
		Vector3 before = transform.localPosition;
		transform.localPosition = pos;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 c = panel.clipOffset;
			panel.clipOffset = new Vector2(c.x - (pos.x - before.x), c.y - (pos.y - before.y));
		}
	}
}
