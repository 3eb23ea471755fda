/*
 * Gives a pendulum sickle an attack that never stops: Start finds the blade model, or a disc model
 * when the blade is not found, adds an AttackCollision with its BoxCollider's centre and size,
 * sets it to sure-hit and takes hit data from the attack table when the key exists. IsValidDamage
 * then refuses damage arriving through that blade collider.
 */
using UnityEngine;
using static InGameUtility;
public class PendulumSickle : PlacementObject
{
	/// <summary>
	/// 大鎌の処理
	/// </summary>
	private const int ATTACK_DATA_INDEX_KEY = 20001000;

	/// <summary>
	/// 大鎌の刃の部分のコリジョン
	/// </summary>
	public BoxCollider boxCollider = null;

	/// <summary>
	/// 攻撃当たり判定のコンポーネント
	/// </summary>
	public AttackCollision attackCollision = null;
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		
		Transform fullObj = SearchTransform("obj_00020011_sickler_edge", false);
		if (fullObj == null) {
			// 00020011だとうまくモデルが取れなかった時、00050012を使う。
			fullObj = SearchTransform("obj_00050012_disc", false);
		}
		if (fullObj != null) 
		{
			boxCollider = fullObj.GetComponent<BoxCollider>();
			attackCollision = fullObj.gameObject.AddComponent<AttackCollision>();
		}
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		if (AttackTable.Datas.ContainsKey(ATTACK_DATA_INDEX_KEY) == true)
		{
			attackCollision.hit = AttackTable.Datas[ATTACK_DATA_INDEX_KEY].hitDatas[0];
		}
	}

	protected override bool IsValidDamage (Collider collider)
	{
		bool isValidDamage = base.IsValidDamage(collider);
		if (isValidDamage && collider != boxCollider)
		{
			return true;
		}
		
		return false;
	}
}
