/*
 * Stores an int as the public fields k (a random key) and v (the value XOR k), decoded through n;
 * each write picks a new k.
 */
using System;

/// <summary>
/// セーブデータ用のint（キーとXORした値で保持する）
/// </summary>
[Serializable]
public class sInt
{
	public int k;
	public int v;

	public sInt(int n)
	{
		this.n = n;
	}

	/// <summary>元の値</summary>
	public int n
	{
		get { return v ^ k; }
		set
		{
			k = Random.Shared.Next(int.MinValue, int.MaxValue);
			v = value ^ k;
		}
	}
}
