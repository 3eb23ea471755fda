// A stand-in for the Unity engine (not Unity itself): Resources. The game's art is missing, so a load gives a
// blank placeholder of the asked type (a GameObject for a prefab, an empty TextAsset, a new Texture2D ...),
// made once per path and type and kept like a loaded asset. A data asset the host keeps in its Resources folder
// (path + ".asset", JSON as an asset bundle holds one, AssetBundle.cs) is read from there.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		/// <summary>Stand-in only: puts the scripts a prefab carries onto its blank placeholder (the start program knows them).
		/// Prefabs loaded before the builder changed are built again.</summary>
		public static Action<GameObject> prefabBuilder { get { return s_prefabBuilder; } set { s_prefabBuilder = value; s_loaded.Clear(); } }
		static Action<GameObject> s_prefabBuilder;
		/// <summary>Stand-in only: the kind of asset kept at a path (or under a folder, a key ending with '/'), for a load that names
		/// no type (the start program knows them; else a prefab).</summary>
		public static readonly Dictionary<string, Type> assetTypes = new Dictionary<string, Type>();
		/// <summary>Stand-in only: the host's folder of data assets (the build's Resources), or null.</summary>
		public static string dataFolder;

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(Object) && path != null && assetTypes.TryGetValue(path, out Type kept)) systemTypeInstance = kept;
			if (systemTypeInstance == typeof(Object) && path != null)
				foreach (KeyValuePair<string, Type> folder in assetTypes)
					if (folder.Key.EndsWith("/") && path.StartsWith(folder.Key)) systemTypeInstance = folder.Value;
			string key = systemTypeInstance.FullName + ":" + path;
			if (s_loaded.TryGetValue(key, out Object o) && o) return o;
			string file = dataFolder != null && path != null ? System.IO.Path.Combine(dataFolder, path + ".asset") : null;
			if (file != null && System.IO.File.Exists(file)) o = AssetBundle.FromJson(path, System.IO.File.ReadAllBytes(file));
			if (o != null && !systemTypeInstance.IsInstanceOfType(o)) o = null;
			if (o == null) o = Placeholder(path, systemTypeInstance);
			if (o != null) s_loaded[key] = o;
			return o;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest { m_asset = Load(path, type) };
			r.Complete();
			return r;
		}
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in s_loaded)
				if (ReferenceEquals(kv.Value, assetToUnload)) { s_loaded.Remove(kv.Key); break; }
		}
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }

		/// <summary>A blank asset of the asked type, named after the last part of the path.</summary>
		internal static Object Placeholder(string path, Type type)
		{
			string name = path ?? "";
			int slash = name.LastIndexOfAny(new[] { '/', '\\' });
			if (slash >= 0) name = name.Substring(slash + 1);
			int dot = name.LastIndexOf('.');
			if (dot > 0)
			{
				if (type == typeof(Object)) type = ByExtension(name.Substring(dot + 1).ToLowerInvariant());
				name = name.Substring(0, dot);
			}
			if (type == null) return null;
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				// プレハブ: シーンの外に置く (Awake されず Find にも出ない)
				GameObject go = new GameObject(name, false);
				go.m_asset = true;
				if (prefabBuilder != null) prefabBuilder(go);
				foreach (MeshFilter f in go.GetComponentsInChildren<MeshFilter>(true)) if (f.sharedMesh != null) f.sharedMesh.m_assetPart = true;
				if (type == typeof(Object) || type == typeof(GameObject)) return go;
				if (type == typeof(Transform)) return go.transform;
				Component c = go.GetComponent(type);
				if (c != null || type.IsAbstract) return c;
				c = (Component)Activator.CreateInstance(type, true);
				c.m_gameObject = go;
				go.m_components.Add(c);
				if (c is MonoBehaviour mb) EngineLoop.Register(mb);
				return c;
			}
			if (type.IsAbstract) type = Concrete(type);
			if (type == null) return null;
			Object o;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
			else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				o = (Object)Activator.CreateInstance(type, true);
			else if (type == typeof(Texture2D)) o = new Texture2D(2, 2);
			else if (type == typeof(RenderTexture)) o = new RenderTexture(2, 2, 0);
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else { o = (Object)RuntimeHelpers.GetUninitializedObject(type); o.InitObject(); }
			o.name = name;
			return o;
		}

		// 型を指定しない読み込みは拡張子から資産の種類を決める
		static Type ByExtension(string ext)
		{
			switch (ext)
			{
				case "png": case "jpg": case "jpeg": case "tga": case "psd": return typeof(Texture2D);
				case "wav": case "ogg": case "mp3": return typeof(AudioClip);
				case "txt": case "bytes": case "json": case "xml": case "csv": return typeof(TextAsset);
				case "mat": return typeof(Material);
				case "anim": return typeof(AnimationClip);
				case "asset": return null;
				default: return typeof(GameObject);
			}
		}

		static Type Concrete(Type type)
		{
			foreach (Type t in typeof(Object).Assembly.GetTypes())
				if (!t.IsAbstract && t.IsPublic && type.IsAssignableFrom(t) && t.BaseType == type) return t;
			return null;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(string className)
		{
			Type t = EngineLoop.FindType(className);
			return t != null ? CreateInstance(t) : null;
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			MethodInfo m = EngineLoop.FindMethod(type, "Awake", 0, typeof(ScriptableObject));
			if (m != null) m.Invoke(o, null);
			m = EngineLoop.FindMethod(type, "OnEnable", 0, typeof(ScriptableObject));
			if (m != null) m.Invoke(o, null);
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return text; }
	}
}
