// A stand-in for ex2D's exAtlas (not ex2D's code): a texture atlas asset, a list of named
// elements; a sprite shows one element, found by its index.
using System;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	[Serializable]
	public class Element
	{
		public string name;
		public Texture2D texture;
		public Rect coords;
		public float width;
		public float height;
	}

	public Texture2D texture;
	public Element[] elements = new Element[0];

	public int GetIndexByName(string name)
	{
		if (elements == null) return -1;
		for (int i = 0; i < elements.Length; i++)
			if (elements[i] != null && elements[i].name == name) return i;
		return -1;
	}
}
