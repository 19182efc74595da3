// Stand-in for the NGUI UI kit: the tweens (UITweener and TweenAlpha, TweenPosition, TweenScale,
// TweenRotation, TweenColor). They run in Update over the engine stand-in's simulated time,
// linearly, write their value to their object and run onFinished when they end.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the tweens. <see cref="tweenFactor"/> goes from 0 to 1 over <see cref="duration"/>
/// seconds while enabled (PlayForward) or back to 0 (PlayReverse). At the end the exact end value
/// is written, the tweener disables itself and onFinished runs once (one-shot entries removed;
/// handlers may remove themselves, replace the list or restart the tween).
/// A subclass implements <see cref="OnUpdate"/> to write its value for a factor.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>Seconds from one end to the other.</summary>
	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	bool mForward = true;

	/// <summary>Progress from 0 (from) to 1 (to); setting it does not write the value.</summary>
	public float tweenFactor { get => mFactor; set => mFactor = Math.Clamp(value, 0f, 1f); }

	/// <summary>Writes the tween's value for the factor (0 = from, 1 = to); isFinished on the last write.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Writes the value for a factor at once.</summary>
	public void Sample(float factor, bool isFinished) => OnUpdate(Math.Clamp(factor, 0f, 1f), isFinished);

	protected virtual void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += mForward ? step : -step;
		if (mForward ? mFactor < 1f : mFactor > 0f) { Sample(mFactor, false); return; }

		mFactor = mForward ? 1f : 0f;
		Sample(mFactor, true);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	public void PlayForward() => Play(true);
	public void PlayReverse() => Play(false);

	/// <summary>Runs towards `to` (forward) or `from` from the current factor.</summary>
	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	/// <summary>Puts the factor back at the start of the current direction and writes that value.</summary>
	public void ResetToBeginning()
	{
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) => SetOnFinished(new EventDelegate(del));

	public void SetOnFinished(EventDelegate del)
	{
		if (onFinished == null) onFinished = new List<EventDelegate>();
		onFinished.Clear();
		onFinished.Add(del);
	}

	public void AddOnFinished(EventDelegate.Callback del) => AddOnFinished(new EventDelegate(del));

	/// <summary>Adds a handler unless an equal one is there.</summary>
	public void AddOnFinished(EventDelegate del)
	{
		if (onFinished == null) onFinished = new List<EventDelegate>();
		EventDelegate.Add(onFinished, del);
	}

	/// <summary>Removes a handler; from inside a running handler it is not run again.</summary>
	public void RemoveOnFinished(EventDelegate del) => EventDelegate.Remove(onFinished, del);

	/// <summary>
	/// For the subclasses' Begin: the tweener of that type on the object (added if missing), with
	/// the duration set, rewound to the start and enabled, playing forward. The caller then sets
	/// from/to. A duration of 0 or less makes the next Update finish it (see <see cref="WriteStartValue"/>).
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mForward = true;
		comp.enabled = true;
		return comp;
	}

	/// <summary>
	/// Called by Begin after from/to are set: writes the start value, or with a duration of 0
	/// the end value at once (onFinished still runs on the next Update).
	/// </summary>
	protected void WriteStartValue()
	{
		if (duration <= 0f) Sample(1f, false);
		else Sample(0f, false);
	}
}

/// <summary>Fades the UIRect (panel or widget) on its object, or else the first one below it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	float mOwnAlpha = 1f;

	UIRect rect
	{
		get
		{
			if (mRect == null) mRect = GetComponent<UIRect>();
			if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	public float value
	{
		get { UIRect r = rect; return r != null ? r.alpha : mOwnAlpha; }
		set { UIRect r = rect; if (r != null) r.alpha = value; else mOwnAlpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = factor >= 1f ? to : from + (to - from) * factor;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.WriteStartValue();
		return comp;
	}
}

/// <summary>Moves its object's localPosition.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get => transform.localPosition; set => transform.localPosition = value; }

	protected override void OnUpdate(float factor, bool isFinished) => value = factor >= 1f ? to : Vector3.Lerp(from, to, factor);
}

/// <summary>Scales its object's localScale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get => transform.localScale; set => transform.localScale = value; }

	protected override void OnUpdate(float factor, bool isFinished) => value = factor >= 1f ? to : Vector3.Lerp(from, to, factor);

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		comp.WriteStartValue();
		return comp;
	}
}

/// <summary>Turns its object's localRotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) =>
		transform.localRotation = Quaternion.Euler(factor >= 1f ? to : Vector3.Lerp(from, to, factor));
}

/// <summary>Colours the UIWidget on its object, or else the first one below it (alpha included, as a widget's colour holds it).</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mOwnColor = Color.white;

	UIWidget widget
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			return mWidget;
		}
	}

	public Color value
	{
		get { UIWidget w = widget; return w != null ? w.color : mOwnColor; }
		set { UIWidget w = widget; if (w != null) w.color = value; else mOwnColor = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) =>
		value = factor >= 1f ? to : Color.Lerp(from, to, factor);

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp.WriteStartValue();
		return comp;
	}
}
