// Small working replacement for NGUI's EventDelegate: a callback kept as a target script and a method
// name (with optional parameters), so that it survives Instantiate and can be set from a scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Keeps a callback as a script and method name, or as a plain delegate when its target is no
/// MonoBehaviour, and runs lists that drop one-shot entries.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
	}

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;
	[SerializeField] private Parameter[] mParameters;
	public bool oneShot;

	[NonSerialized] private Callback mCachedCallback;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		MonoBehaviour mb = call.Target as MonoBehaviour;
		if (mb != null)
			Set(mb, call.Method.Name);
		else
			mCachedCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		Set(target, methodName);
	}

	private void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		MethodInfo m = Engine.FindMethod(target.GetType(), methodName);
		int count = m == null ? 0 : m.GetParameters().Length;
		mParameters = new Parameter[count];
		for (int i = 0; i < count; i++)
			mParameters[i] = new Parameter();
	}

	public MonoBehaviour target
	{
		get { return mTarget; }
	}

	public string methodName
	{
		get { return mMethodName; }
	}

	public Parameter[] parameters
	{
		get { return mParameters; }
	}

	public bool Execute()
	{
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
			return false;
		// Only the first parameter's object reaches the method here, while NGUI passes every
		// parameter.
		Engine.Call(mTarget, mMethodName, mParameters != null && mParameters.Length > 0 ? (object)mParameters[0].obj : null);
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
		{
			del.Execute();
			if (del.oneShot)
				list.Remove(del);
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}
}
