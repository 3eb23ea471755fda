using UnityEngine;

/// <summary>
/// Angles are in degrees. v is measured down from the +Y axis and h runs from +X toward +Z.
/// </summary>
[System.Serializable]
public class Polar : System.ICloneable
{
	/// <summary>
	/// 位置(中心からの距離)
	/// </summary>
	public float d;
	/// <summary>
	/// 垂直角度
	/// </summary>
	public float v;
	/// <summary>
	/// 水平角度
	/// </summary>
	public float h;

	/// <summary>
	/// 初期値は全部0
	/// </summary>
	public Polar()
	{
	}

	/// <summary>
	/// パラメータ指定．
	/// </summary>
	public Polar(float d, float v, float h)
	{
		this.d = d;
		this.v = v;
		this.h = h;
	}

	/// <summary>
	/// 座標指定．
	/// </summary>
	public Polar( Vector3 pos )
	{
		d = pos.magnitude;
		// 57.29578 converts radians to degrees. For example, (0,1,0) gives v=0, and (1,0,0) gives
		// v=90, h=0.
		v = 57.29578f * Mathf.Atan2(Mathf.Sqrt(pos.x * pos.x + pos.z * pos.z), pos.y);
		h = 57.29578f * Mathf.Atan2(pos.z, pos.x);
	}

	/// <summary>
	/// Clone
	/// </summary>
	public object Clone()
	{
		Polar instance = new Polar();
		instance.d = this.d;
		instance.h = this.h;
		instance.v = this.v;
		return instance;
	}

	/// <summary>
	/// 対応するベクトルを返す．
	/// </summary>
	public Vector3 GetPos()
	{
		// A d of 0 always yields the zero vector, whatever the angles.
		return Direction * d;
	}
	
	/// <summary>
	/// 距離を考慮した球面線形補間．
	/// </summary>
	public static Polar Lerp(Polar a, Polar b, float rate)
	{
		// LerpAngle takes the shorter way round, so h from 350 to 10 passes through 0, not 180.
		return new Polar(Mathf.Lerp(a.d, b.d, rate), Mathf.LerpAngle(a.v, b.v, rate), Mathf.LerpAngle(a.h, b.h, rate));
	}
	
	/// <summary>
	/// 正規化された向きを返す．
	/// </summary>
	public Vector3 Direction
	{
		get { return new Vector3(Mathf.Sin(Mathf.Deg2Rad * this.v) * Mathf.Cos(Mathf.Deg2Rad * this.h), Mathf.Cos(Mathf.Deg2Rad * this.v), Mathf.Sin(Mathf.Deg2Rad * this.v) * Mathf.Sin(Mathf.Deg2Rad * this.h)); }
	}
}
