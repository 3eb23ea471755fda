/*
 * Extension forms of null-checked delegate calls; a null delegate may call SafeInvoke, since
 * extensions accept null receivers, and nothing runs.
 */
using System;

/// <summary>
/// デリゲートの拡張メソッド（null なら何もしない）
/// </summary>
public static class ActionExtension
{
	public static void SafeInvoke(this Action action)
	{
		if (action != null) action();
	}

	public static void SafeInvoke<T>(this Action<T> action, T arg)
	{
		if (action != null) action(arg);
	}

	public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null) action(arg1, arg2);
	}
}
