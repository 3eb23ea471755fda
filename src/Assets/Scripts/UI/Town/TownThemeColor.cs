/*
 * Serializable set of seven town colors, readable by field or through an int indexer whose order
 * follows ColorIndex.
 */
using System;
using UnityEngine;

[Serializable]
public class TownThemeColor
{
	public enum ColorIndex
	{
		Building,
		Sky,
		Ship,
		Field,
		Character,
		WaterMul,
		WaterHrzn,
		Max,
	}

	public Color building = Color.white;
	public Color sky = Color.white;
	public Color ship = Color.white;
	public Color field = Color.white;
	public Color character = Color.white;
	public Color waterMul = Color.white;
	public Color waterHrzn = Color.white;

	/// <summary>
	/// Filled on the first indexer read and not rebuilt, so later changes to the color fields are
	/// not seen through the indexer.
	/// </summary>
	private Color[] m_cache;

	public Color this[int colorIndex]
	{
		get
		{
			if (m_cache == null)
			{
				m_cache = new Color[] {
					building,
					sky,
					ship,
					field,
					character,
					waterMul,
					waterHrzn
				};
			}

			// Index 7 (Max) or any value outside 0 to 6 throws IndexOutOfRangeException.
			return m_cache[colorIndex];
		}
	}
}
