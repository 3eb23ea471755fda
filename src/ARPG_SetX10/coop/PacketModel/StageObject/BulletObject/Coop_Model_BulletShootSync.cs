using UnityEngine;

/// <summary>
/// Payload for BULLET_SHOOT_SYNC. Each property below only forwards to its short public field, so
/// both names read and write the same value.
/// </summary>
public class Coop_Model_BulletShootSync : Coop_Model_Base
{
	public int sho; //!< 射出者ID
	public int skl; //!< 生成元スキルID
	public int hit; //!< 弾が目標としているID
	public int bty; //!< 弾のタイプ
	public int avl; //!< 攻撃力.
	public Vector3 pos; //!< 生成するポジション.
	public int bid; //!< 弾のオブジェクトID
	/// <summary>
	/// Kept separate from bid, so one packet can carry both a bullet to create and one to remove.
	/// </summary>
	public int delId; //!<削除する弾のID

	public Coop_Model_BulletShootSync()
	{
		this.packet_type = PACKET_TYPE.BULLET_SHOOT_SYNC;
	}

	/// <summary>
	/// 射出者ID
	/// </summary>
	public int shooterId
	{
		set { this.sho = value; }
		get { return this.sho; }
	}

	/// <summary>
	/// 生成元スキルID
	/// </summary>
	public int skillId
	{
		set { this.skl = value; }
		get { return this.skl; }
	}

	/// <summary>
	/// 弾が目標としているID
	/// </summary>
	public int hitId
	{
		set { this.hit = value; }
		get { return this.hit; }
	}

	/// <summary>
	/// 弾のタイプ
	/// </summary>
	public int bulletType
	{
		set { this.bty = value; }
		get { return this.bty; }
	}

	/// <summary>
	/// 攻撃力
	/// </summary>
	public int attackValue
	{
		set { this.avl = value; }
		get { return this.avl; }
	}

	/// <summary>
	/// 生成する場所
	/// </summary>
	public Vector3 position
	{
		set { this.pos = value; }
		get { return this.pos; }
	}

	/// <summary>
	/// 弾のObjectId
	/// </summary>
	public int BodyId
	{
		set { bid = value; }
		get { return bid; }
	}

	/// <summary>
	/// 削除する弾のId
	/// </summary>
	public int DeleteId
	{
		set { delId = value; }
		get { return delId; }
	}

}
