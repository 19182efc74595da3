// Stand-in for the NGUI UI kit: the controls (UIButton, UIToggle, UIProgressBar, UISlider,
// UIInput). They keep their value; setting a value to something new runs the control's onChange
// list with the control's static `current` set meanwhile, as a tap, slide or typed text would.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button. The host's tap sets <see cref="current"/>, runs <see cref="onClick"/> and sends
/// OnClick to the object; the button itself only keeps the list and its enabled state.
/// </summary>
public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>A disabled button is inert: taps on it do nothing.</summary>
	public bool isEnabled { get; set; } = true;
}

/// <summary>A check box: tapping it flips its value.</summary>
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;
	bool mNotifying;

	public bool value
	{
		get => mValue;
		set
		{
			if (mValue == value) return;
			mValue = value;
			if (mNotifying) return;
			UIToggle before = current;
			mNotifying = true;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; mNotifying = false; }
		}
	}

	/// <summary>Sets the value; with notify false the onChange list is not run.</summary>
	public void Set(bool state, bool notify = true)
	{
		if (notify) value = state;
		else mValue = state;
	}

	/// <summary>Message sent by a tap on the toggle's object.</summary>
	protected void OnClick() { if (enabled) value = !value; }
}

/// <summary>A bar showing a value from 0 to 1.</summary>
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;
	bool mNotifying;

	public float value
	{
		get => mValue;
		set
		{
			float v = Math.Clamp(value, 0f, 1f);
			if (mValue == v) return;
			mValue = v;
			if (mNotifying) return;
			UIProgressBar before = current;
			mNotifying = true;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; mNotifying = false; }
		}
	}
}

/// <summary>A progress bar the user drags.</summary>
public class UISlider : UIProgressBar { }

/// <summary>A text field; its label (if the scene sets one) shows the value.</summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UILabel label;

	string mValue = "";
	bool mNotifying;

	public string value
	{
		get => mValue;
		set
		{
			value ??= "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			if (mNotifying) return;
			UIInput before = current;
			mNotifying = true;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; mNotifying = false; }
		}
	}
}
