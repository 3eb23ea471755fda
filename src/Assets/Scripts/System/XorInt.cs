/*
 * Holds an int XORed with a random key that is redrawn on each write through value, and the getter
 * XORs again to recover it. Implicit conversions make arithmetic run on plain ints and wrap the
 * result again. Equality, ordering, hashing and text use only the decoded value, so the keys never
 * affect comparisons.
 */
using System;

/// <summary>
/// メモリ上ではキーとXORした値で保持するint（メモリ改ざん対策）
/// intと同じように代入・演算・比較できる
/// </summary>
[Serializable]
public struct XorInt : IEquatable<XorInt>, IComparable<XorInt>
{
	private int m_Key;
	private int m_Encoded;

	public XorInt(int value)
	{
		m_Key = 0;
		m_Encoded = 0;
		this.value = value;
	}

	/// <summary>元の値</summary>
	public int value
	{
		get { return m_Encoded ^ m_Key; }
		set
		{
			m_Key = Random.Shared.Next(int.MinValue, int.MaxValue);
			m_Encoded = value ^ m_Key;
		}
	}

	public static implicit operator int(XorInt x) { return x.value; }
	public static implicit operator XorInt(int v) { return new XorInt(v); }

	/// <summary>
	/// ++ and -- build a new instance, so the key changes. In an unchecked context, int.MaxValue +
	/// 1 wraps to int.MinValue.
	/// </summary>
	public static XorInt operator ++(XorInt x) { return new XorInt(x.value + 1); }
	public static XorInt operator --(XorInt x) { return new XorInt(x.value - 1); }

	public bool Equals(XorInt other) { return value == other.value; }
	public int CompareTo(XorInt other) { return value.CompareTo(other.value); }
	public override bool Equals(object obj) { return obj is XorInt && Equals((XorInt)obj); }
	public override int GetHashCode() { return value.GetHashCode(); }
	public override string ToString() { return value.ToString(); }
	public string ToString(string format) { return value.ToString(format); }
}
