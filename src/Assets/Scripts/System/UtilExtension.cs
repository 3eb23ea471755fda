/*
 * Exposes Util helpers and a few small utilities as extension methods, so callers can write
 * list.Size() or name.GetWithoutClone() instead of static calls. Most members forward unchanged to
 * Util, while Atoi, ForEach, Swap and IsNullComponent carry their own logic here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Util の処理を拡張メソッドの形で呼ぶためのもの
/// </summary>
public static class UtilExtension
{
	/// <summary>要素数（nullは0）</summary>
	public static int Size(this ICollection collection) { return Util.Size(collection); }

	/// <summary>空か（nullも空）</summary>
	public static bool Empty(this ICollection collection) { return Util.Empty(collection); }

	/// <summary>インデックスが範囲内か</summary>
	public static bool Within(this ICollection collection, int index) { return Util.Within(collection, index); }

	public static int Ftoi(this float f) { return Util.Ftoi(f); }

	public static string GetWithoutClone(this string name) { return Util.GetWithoutClone(name); }

	/// <summary>文字列を整数に（数値でなければ defaultValue）</summary>
	public static int Atoi(this string s, int defaultValue = 0)
	{
		int ret;
		// Any string TryParse rejects yields defaultValue, including null, empty, "1.5" or a
		// number beyond int range. For example, "42" gives 42 and "abc" gives 0 by default.
		return int.TryParse(s, out ret) ? ret : defaultValue;
	}

	public static Vector3 XZ(this Vector3 v) { return Util.XZ(v); }

	/// <summary>要素ごとに action を呼ぶ</summary>
	public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
	{
		foreach (T item in source) action(item);
	}

	/// <summary>2つの要素を入れ替える</summary>
	public static void Swap<T>(this IList<T> list, int index1, int index2)
	{
		T tmp = list[index1];
		list[index1] = list[index2];
		list[index2] = tmp;
	}

	/// <summary>指定秒数後に実行</summary>
	public static void InvokeAfterSeconds(this MonoBehaviour owner, float seconds, Action action)
	{
		Util.InvokeAfterSeconds(owner, seconds, action);
	}

	/// <summary>null か、破棄済みの Unity オブジェクトなら true</summary>
	public static bool IsNullComponent(this object obj)
	{
		UnityEngine.Object uo = obj as UnityEngine.Object;
		// The ReferenceEquals test rules out objects that are not Unity objects, because they cast
		// to null. For a real Unity object, Unity's overloaded == then reports true once the
		// object has been destroyed.
		return obj == null || (!object.ReferenceEquals(uo, null) && uo == null);
	}
}
