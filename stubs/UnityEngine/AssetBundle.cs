// A stand-in for the Unity engine (not Unity itself): asynchronous operations and asset bundles. The art is
// missing, so a bundle gives blank placeholders of the asked type; a text asset (data) is the bundle's own bytes,
// and a ScriptableObject asset (data) is its serialized fields as JSON, as Unity's JsonUtility writes them, its class
// named by "m_Script" (a bundle of several: one JSON object of them by their names). An element of a list of an
// abstract class or of assets (sub-assets such as an AI's parameters) names its own class by "m_Script" too, an
// asset its name by "m_Name".
using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction, IAwaitable
	{
		bool m_done;
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
		bool IAwaitable.IsReady { get { return m_done; } }
		internal void Complete() { m_done = true; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	public sealed class AssetBundle : Object
	{
		internal byte[] m_bytes;
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return new AssetBundle { m_bytes = binary }; }

		// 中身の一覧は無い (アートが無い): どの名前も仮の資産で答える
		public bool Contains(string name) { return true; }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			Object o = Resources.Placeholder(name, type);
			if (o == null && m_bytes != null && m_bytes.Length > 0 && m_bytes[0] == '{') return FromJson(name, m_bytes);
			return o is TextAsset && m_bytes != null ? new TextAsset(m_bytes) { name = o.name } : o;
		}

		internal static Object FromJson(string name, byte[] bytes)
		{
			using JsonDocument json = JsonDocument.Parse(bytes);
			JsonElement root = json.RootElement, script;
			if (!root.TryGetProperty("m_Script", out script) && (!root.TryGetProperty(name, out root) || !root.TryGetProperty("m_Script", out script))) return null;
			Type type = EngineLoop.FindType(script.GetString());
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			Object o = ScriptableObject.CreateInstance(type);
			Fill(o, root);
			o.name = System.IO.Path.GetFileNameWithoutExtension(name);
			return o;
		}

		// シリアライズされるフィールド（public か [SerializeField]）に JSON の値を入れる
		static void Fill(object target, JsonElement json)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && json.TryGetProperty(f.Name, out JsonElement v))
						f.SetValue(target, Value(f.FieldType, v));
		}

		static object Value(Type type, JsonElement v)
		{
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsEnum) return Enum.ToObject(type, v.GetInt32());
			if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
			{
				Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(e));
				foreach (JsonElement item in v.EnumerateArray()) list.Add(Value(e, item));
				if (!type.IsArray) return list;
				Array array = Array.CreateInstance(e, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if ((type.IsAbstract || typeof(Object).IsAssignableFrom(type)) && v.ValueKind == JsonValueKind.Object && v.TryGetProperty("m_Script", out JsonElement script))
				type = EngineLoop.FindType(script.GetString()) ?? type;	// 派生クラスの要素・資産の中の資産
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				Object asset = ScriptableObject.CreateInstance(type);
				Fill(asset, v);
				if (v.TryGetProperty("m_Name", out JsonElement n)) asset.name = n.GetString();
				return asset;
			}
			if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;	// 他の資産への参照は無い
			object o = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);	// 引数つきの構築子だけのクラスも読める
			Fill(o, v);
			return o;
		}
		public Object[] LoadAll() { return new Object[0]; }
		public void Unload(bool unloadAllLoadedObjects) { m_bytes = null; }
	}
}
