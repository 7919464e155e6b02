// Replacement for the NGUI UI plug-in, written from its callers: EventDelegate(target, "Method") with
// `parameters` (obj + field read at call time, or a value), Execute, and the static Add/Execute on lists
// (popups, PrefabPool, ResourcePool, BackKey*, OnAppPause, and every NGUI list in this folder).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[Serializable]
	public class Parameter
	{
		[SerializeField] UnityEngine.Object mObj;
		public string field;
		[NonSerialized] object mValue;

		public Parameter() { }
		public Parameter(object val) { mValue = val; }

		public object obj { get { return mObj; } set { mObj = value as UnityEngine.Object; } }

		// A set value wins; else obj's field or property named by `field`, read now; else obj itself.
		public object value
		{
			get
			{
				if (mValue != null) return mValue;
				if (mObj == null || string.IsNullOrEmpty(this.field)) return mObj;
				const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				for (Type t = mObj.GetType(); t != null; t = t.BaseType)
				{
					FieldInfo fi = t.GetField(this.field, f | BindingFlags.DeclaredOnly);
					if (fi != null) return fi.GetValue(mObj);
					PropertyInfo pi = t.GetProperty(this.field, f | BindingFlags.DeclaredOnly);
					if (pi != null) return pi.GetValue(mObj);
				}
				return null;
			}
			set { mValue = value; }
		}
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;
	[NonSerialized] MethodInfo mMethod;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		MethodInfo m = Method;
		int n = m != null ? m.GetParameters().Length : 0;
		parameters = new Parameter[n];
		for (int i = 0; i < n; i++) parameters[i] = new Parameter();
	}

	MethodInfo Method
	{
		get
		{
			if ((mMethod == null || mMethod.Name != methodName) && target != null && !string.IsNullOrEmpty(methodName))
			{
				mMethod = null;
				for (Type t = target.GetType(); t != null && mMethod == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == methodName) { mMethod = m; break; }
			}
			return mMethod;
		}
	}

	// Calls the method with the parameters' current values; a destroyed or missing target is skipped.
	public bool Execute()
	{
		if (target == null) return false;
		MethodInfo m = Method;
		if (m == null) { Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name); return false; }
		ParameterInfo[] ps = m.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
		{
			object v = parameters != null && i < parameters.Length && parameters[i] != null ? parameters[i].value : null;
			Type want = ps[i].ParameterType;
			if (v is Component c && want == typeof(GameObject)) v = c.gameObject;
			else if (v is GameObject g && typeof(Component).IsAssignableFrom(want)) v = g.GetComponent(want);
			args[i] = v;
		}
		m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		return true;
	}

	// Appends unless the list already holds the same target and method.
	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		foreach (EventDelegate d in list)
			if (d != null && d.target == del.target && d.methodName == del.methodName) return;
		list.Add(del);
	}

	// Runs every delegate in order; an exception is logged, as NGUI does, and the rest still run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null) continue;
			try { d.Execute(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}
	}
}
