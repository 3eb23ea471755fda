// A stand-in for the NGUI UI library (not NGUI itself): EventDelegate, a callback kept in a list and fired by widgets.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// 一覧ごとプレハブに保存され、Instantiate で複製先の部品を指す（持ち主とメソッド名）
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCachedCallback;

	/// <summary>Removed from its list after it fires once.</summary>
	public bool oneShot;

	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }


	void Set(Callback call)
	{
		mCachedCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
	}
	void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCachedCallback = null;
	}

	Callback Resolve()
	{
		if (mCachedCallback != null) return mCachedCallback;
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
		for (System.Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			// Only instance methods with no parameters and a void return are found here, whereas
			// NGUI's EventDelegate also binds methods that take parameters.
			MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null && m.ReturnType == typeof(void))
			{
				mCachedCallback = (Callback)m.CreateDelegate(typeof(Callback), mTarget);
				return mCachedCallback;
			}
		}
		Debug.LogError("EventDelegate: no method " + mMethodName + "() on " + mTarget.GetType().Name);
		return null;
	}

	/// <summary>Calls the delegate; false when it has nothing to call.</summary>
	public bool Execute()
	{
		Callback call = Resolve();
		if (call == null) return false;
		call();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return mCachedCallback == null && (mTarget == null || string.IsNullOrEmpty(mMethodName));
		if (obj is Callback cb) return mCachedCallback != null ? mCachedCallback.Equals(cb) : (mTarget == cb.Target as MonoBehaviour && mMethodName == cb.Method.Name);
		if (obj is EventDelegate del)
		{
			if (ReferenceEquals(del, this)) return true;
			if (mCachedCallback != null && del.mCachedCallback != null) return mCachedCallback.Equals(del.mCachedCallback);
			return mTarget == del.mTarget && mMethodName == del.mMethodName;
		}
		return false;
	}
	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	/// <summary>Fires every delegate of the list, dropping the one-shot ones.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			// A null entry is removed from the list here, whereas NGUI's Execute skips it and
			// leaves it in place.
			if (del == null) { list.RemoveAt(i); continue; }
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot) { list.RemoveAt(i); continue; }
			++i;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		// A null list just gives null here, whereas NGUI logs a warning first.
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}
}
