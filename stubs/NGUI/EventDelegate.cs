// Stand-in for NGUI's EventDelegate: a callback, or a target behaviour and method name with its parameters
// (what a prefab keeps, so that Instantiate points the copy at the copied target), and NGUI's Execute of a list.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		public Object obj;
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;
	public bool oneShot;
	[NonSerialized] Callback mCachedCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCachedCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		var method = target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
			.First(m => m.Name == methodName);
		mParameters = method.GetParameters().Select(_ => new Parameter()).ToArray();
	}

	public Parameter[] parameters => mParameters;

	public bool Execute()
	{
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		int count = mParameters == null ? 0 : mParameters.Length;
		var method = Engine.FindMethod(mTarget.GetType(), mMethodName, count);
		if (method == null) return false;
		method.Invoke(mTarget, count == 0 ? null : mParameters.Select(p => (object)(p.obj == null ? null : p.obj)).ToArray());
		return true;
	}

	/// <summary>Runs each delegate of the list; one that a delegate removes is skipped, one-shot ones are removed.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count;)
		{
			var del = list[i];
			if (del != null)
			{
				try { del.Execute(); }
				catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}
}
