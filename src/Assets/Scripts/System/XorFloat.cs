/*
 * Holds a float as its raw bit pattern XORed with a random key, and the value property decodes it
 * or re-encodes it with a newly drawn key. Implicit conversions let it stand in for a float, with
 * each assignment building a fresh struct. Equality, ordering, hashing and text all use the
 * decoded value, so equal floats compare equal whatever their keys.
 */
using System;

/// <summary>
/// メモリ上ではビット列をキーとXORして保持するfloat（メモリ改ざん対策）
/// floatと同じように代入・演算・比較できる
/// </summary>
[Serializable]
public struct XorFloat : IEquatable<XorFloat>, IComparable<XorFloat>
{
	private int m_Key;
	private int m_Encoded;

	public XorFloat(float value)
	{
		m_Key = 0;
		m_Encoded = 0;
		this.value = value;
	}

	/// <summary>元の値</summary>
	public float value
	{
		// The bits are reinterpreted rather than converted, so the decoded float matches the one
		// that was set bit for bit.
		get { return BitConverter.Int32BitsToSingle(m_Encoded ^ m_Key); }
		set
		{
			m_Key = Random.Shared.Next(int.MinValue, int.MaxValue);
			m_Encoded = BitConverter.SingleToInt32Bits(value) ^ m_Key;
		}
	}

	public static implicit operator float(XorFloat x) { return x.value; }
	public static implicit operator XorFloat(float v) { return new XorFloat(v); }

	public bool Equals(XorFloat other) { return value == other.value; }
	public int CompareTo(XorFloat other) { return value.CompareTo(other.value); }
	public override bool Equals(object obj) { return obj is XorFloat && Equals((XorFloat)obj); }
	public override int GetHashCode() { return value.GetHashCode(); }
	public override string ToString() { return value.ToString(); }
	public string ToString(string format) { return value.ToString(format); }
}
