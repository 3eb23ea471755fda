/*
 * Int-keyed dictionary whose indexer yields a writable reference to the stored value; the other
 * members pass straight to the inner dictionary.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// キーがintの辞書
/// インデクサは値の参照を返すので、構造体の値もその場で書き換えられる
/// </summary>
public class IntKeyDictionary<T>
{
	private readonly Dictionary<int, T> m_Dic;

	public IntKeyDictionary(int capacity)
	{
		m_Dic = new Dictionary<int, T>(capacity);
	}

	public ref T this[int key]
	{
		get
		{
			// A missing key yields a null reference, turned into KeyNotFoundException; with no
			// setter, new keys go through Add, and a reference should not be kept across Add or
			// Clear.
			ref T value = ref CollectionsMarshal.GetValueRefOrNullRef(m_Dic, key);
			if (System.Runtime.CompilerServices.Unsafe.IsNullRef(ref value))
			{
				throw new KeyNotFoundException(key.ToString());
			}
			return ref value;
		}
	}


	public void Add(int key, T value) { m_Dic.Add(key, value); }
	public bool ContainsKey(int key) { return m_Dic.ContainsKey(key); }
	public bool TryGetValue(int key, out T value) { return m_Dic.TryGetValue(key, out value); }
	public void Clear() { m_Dic.Clear(); }
}
