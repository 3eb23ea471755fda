/*
 * Grants the owner revivals: HpRate is the HP share to revive with and ResurrectionCount is how
 * many revivals remain. Setup can switch to an extended mode when the attack has a matching hit
 * record. That mode changes the effect and records the matching record's index.
 */
using UnityEngine;

//不死付与
public class CharacterStatusResurrection : CharacterStatus {
	[SerializeField] private float hpRate = 0.5f;

	public float HpRate
	{
		get
		{
			return this.hpRate;
		}
	}

	[SerializeField] private int resurrectionCount = 1;

	public int ResurrectionCount
	{
		get
		{
			return this.resurrectionCount;
		}
	}


	public const int EFFECT_ID_EX = 7847;
	public const int EFFECT_ID_EX_INVOKE = 7848;

	public bool isExResurrection = false;
	public AttackTable.Data attackData;
	public int buffHitIndex = -1;

	/// <summary>
	/// UI設定用に参照
	/// </summary>
	public static int GetResurrectionCount(AttackTable.HitData hit){
		if (hit == null) {
			return 0;
		}
		// Num2 cast to int; a null hit gives 0.
		return (int)hit.Num2;
	}


	public override void Setup(Character owner, AttackTable.HitData hit){

		int effectId = 3012;
		buffHitIndex = -1;

		isExResurrection = false;
		attackData = null;

		// statVal1 names a hit record by orderId. The last record with that orderId and an effect
		// strictly between 0 and 290 wins, turning on extended mode and setting buffHitIndex.
		if (0 < hit.statVal1 && AttackTable.Datas.ContainsKey(hit.attackId) && AttackTable.Datas[hit.attackId].hitDatas != null) {
			attackData = AttackTable.Datas[hit.attackId];

			int hitCount = attackData.hitDatas.Count;
			for (int i = 0; i < hitCount; i++){
				if (hit.statVal1 == attackData.hitDatas[i].orderId && attackData.hitDatas[i].effect > 0 && attackData.hitDatas[i].effect < 290) {
					isExResurrection = true;
					buffHitIndex = i;
					effectId = CharacterStatusResurrection.EFFECT_ID_EX;
				}
			}
		}
		// An effect with a different id is destroyed so that base setup shows the right one.
		if (effect != null && effect.Id != effectId) {
			DestoryEffect();
		}

		base.Setup(owner, hit, effectId);
		statusId = (int)Refer.Status.Resurrection;

		// Num0 is in hundredths: 50 gives 0.5. Zero or less keeps the previous rate, which is 0.5
		// by default. Num2 likewise sets the count only when positive.
		if (0 < hit.Num0)
		{
			hpRate = hit.Num0 * 0.01f;
		}
		if (0 < hit.Num2)
		{
			resurrectionCount = GetResurrectionCount(hit);
		}
	}

	public override bool IsBad()
	{
		return false;
	}
}
