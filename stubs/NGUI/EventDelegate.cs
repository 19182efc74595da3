// Stand-in for the NGUI UI kit: EventDelegate, a callback that a widget's event list holds
// (a button's onClick, a tween's onFinished, a control's onChange).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback: either a C# delegate, or a method (any access, no arguments) named on a target
/// behaviour, as a scene binds a button to a component's method. Serializable, so that the
/// engine's Instantiate copies it member-wise and points the target at the copied component.
/// Two delegates are equal when they call the same thing (so lists ignore duplicates).
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;

	/// <summary>Removed from its list when the list is executed.</summary>
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	/// <summary>Calls the callback; false when there is nothing to call (destroyed target, unknown method).</summary>
	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			try { m.Invoke(mTarget, null); }
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs every delegate of the list once. Handlers may change the list while it runs: a copy is
	/// walked and entries no longer in the list are skipped; one-shot entries are removed first.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			if (del.oneShot) list.Remove(del);
			del.Execute();
		}
	}

	/// <summary>Adds the delegate unless an equal one is already there.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (list != null && del != null && !list.Contains(del)) list.Add(del);
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate del) => list != null && list.Remove(del);

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(this, obj)) return true;
		if (obj is not EventDelegate d) return false;
		if (mCallback != null || d.mCallback != null) return mCallback != null && mCallback.Equals(d.mCallback);
		return ReferenceEquals(mTarget, d.mTarget) && mMethodName == d.mMethodName;
	}

	public override int GetHashCode() =>
		mCallback != null ? mCallback.GetHashCode() : HashCode.Combine(mTarget is null ? 0 : mTarget.GetHashCode(), mMethodName);

	public override string ToString() => mCallback != null ? "delegate " + mCallback.Method.Name
		: (mTarget is null ? "null" : mTarget.GetType().Name) + "/" + mMethodName;
}
