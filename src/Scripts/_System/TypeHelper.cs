/*
 * Lazily yields every type of every assembly loaded in the current AppDomain, one assembly at a
 * time, as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 型の列挙. 読み込み済みのアセンブリにある型をすべて返す.
/// </summary>
public static class TypeHelper
{
	public static IEnumerable<Type> GetAllTypes()
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			foreach (Type type in assembly.GetTypes())
			{
				yield return type;
			}
		}
	}
}
