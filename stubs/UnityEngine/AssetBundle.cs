// A stand-in for the Unity engine (not Unity itself): asynchronous operations and asset bundles. The art is
// missing, so a bundle gives blank placeholders of the asked type; a text asset (data) is the bundle's own bytes.
using System;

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
			return o is TextAsset && m_bytes != null ? new TextAsset(m_bytes) { name = o.name } : o;
		}
		public Object[] LoadAll() { return new Object[0]; }
		public void Unload(bool unloadAllLoadedObjects) { m_bytes = null; }
	}
}
