// Stand-in for the NGUI UI kit: the drawable rectangles (UIRect, UIWidget, UILabel, UISprite,
// UITexture, UIPanel) and the UIAtlas. Nothing is drawn; each keeps the state the code sets, and
// a widget's or panel's alpha is what the code reads as shown or hidden.
using System;
using UnityEngine;

/// <summary>Base of widgets and panels.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: the transform it follows and a pixel offset.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	/// <summary>The nearest UIRect above this one in the hierarchy (not this object's own).</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	/// <summary>Re-resolves the anchors after a change; there is no layout here, so nothing moves.</summary>
	public void ResetAndUpdateAnchors() { }
}

/// <summary>A drawable rectangle; its alpha is its colour's alpha, as in NGUI.</summary>
public class UIWidget : UIRect
{
	Color mColor = Color.white;

	public Color color { get => mColor; set => mColor = value; }

	public override float alpha
	{
		get => mColor.a;
		set => mColor = new Color(mColor.r, mColor.g, mColor.b, Math.Clamp(value, 0f, 1f));
	}
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent }

	string mText = "";

	/// <summary>The text as set, NGUI markup such as "[c][66b2ff]" included.</summary>
	public string text { get => mText; set => mText = value ?? ""; }
	public Overflow overflowMethod { get; set; }
	public Font trueTypeFont { get; set; }
}

public class UISprite : UIWidget
{
	string mSpriteName;
	UIAtlas mAtlas;

	public string spriteName { get => mSpriteName; set => mSpriteName = value; }
	public UIAtlas atlas { get => mAtlas; set => mAtlas = value; }
}

public class UITexture : UIWidget
{
	Texture mTexture;

	public Texture mainTexture { get => mTexture; set => mTexture = value; }
}

/// <summary>A panel: a group of widgets with its own alpha and clipping offset.</summary>
public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public override float alpha { get => mAlpha; set => mAlpha = Math.Clamp(value, 0f, 1f); }
	public Vector2 clipOffset { get; set; }
}

/// <summary>A sprite atlas (only passed around; it holds no sprites here).</summary>
public class UIAtlas : MonoBehaviour { }
