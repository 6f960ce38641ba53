// Small working replacement for the NGUI library: event delegates (callbacks wired like the inspector does).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback mCall;

	public EventDelegate(Callback call)
	{
		target = call.Target as MonoBehaviour;
		methodName = call.Method.Name;
		if ((object)target == null) mCall = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	// A script method is found by name (any access level), so a copied delegate calls the copy's method.
	public void Execute()
	{
		if (mCall != null) { mCall(); return; }
		target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)
			.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
	}

	// A delegate may remove itself from the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		for (int i = 0; i < list.Count; )
		{
			EventDelegate d = list[i];
			d.Execute();
			if (i < list.Count && list[i] == d) ++i;
		}
	}
}
