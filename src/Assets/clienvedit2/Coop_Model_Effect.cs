using UnityEngine;

/// <summary>
/// エフェクト時のModel
/// </summary>
public class Coop_Model_Effect : Coop_Model_Base {

	/// <summary>
	/// This model has no converter and is not a state packet. It carries only the position, effect
	/// ID and angles.
	/// </summary>
	public Coop_Model_Effect()
	{
		packet_type = PACKET_TYPE.EFFECT;
	}
	
	/// <summary>
	/// 設定位置
	/// </summary>
	public Vector3 pos;
	public Vector3 Position { get { return this.pos; } set { this.pos = value; } }

	/// <summary>
	/// EFFECT ID
	/// </summary>
	public int efId;
	public int EffectId { get { return this.efId; } set { this.efId = value; } }
	
	/// <summary>
	/// 角度
	/// </summary>
	public Vector3 euler;
	public Vector3 Euler { get { return this.euler; } set { this.euler = value; } }
}
