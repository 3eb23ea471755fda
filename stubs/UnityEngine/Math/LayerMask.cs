// A stand-in for the Unity engine (not Unity itself): layer numbers and masks.
// The project's own layer table (ProjectSettings) is not here, so a layer name that is not one of the
// engine's built-in ones gets the next free user layer (8..31) the first time it is asked for, and keeps it.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = new string[32];
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();

		static LayerMask()
		{
			string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
			for (int i = 0; i < builtIn.Length; i++)
				if (builtIn[i] != null) { s_Names[i] = builtIn[i]; s_Layers[builtIn[i]] = i; }
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Layers)
			{
				int layer;
				if (s_Layers.TryGetValue(layerName, out layer)) return layer;
				// Unity gives -1 for any name the project has not set; here -1 comes only once
				// layers 8 to 31 are all taken.
				for (int i = 8; i < 32; i++)
				{
					if (s_Names[i] == null) { s_Names[i] = layerName; s_Layers[layerName] = i; return i; }
				}
				return -1;
			}
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32) return "";
			lock (s_Layers) return s_Names[layer] ?? "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
