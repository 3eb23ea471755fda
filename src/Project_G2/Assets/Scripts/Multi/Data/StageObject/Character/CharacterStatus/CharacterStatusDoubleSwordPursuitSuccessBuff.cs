/*
 * A buff that holds four percentage bonuses, taken from the hit row after the applying hit, and
 * ends when an action skill finishes under the required conditions. It times out like other
 * statuses unless its num1 is negative.
 */
using UnityEngine;

public class CharacterStatusDoubleSwordPursuitSuccessBuff : CharacterStatus
{
	//==================================================
	//変数
	//==================================================
	//アクション中？
	protected bool isPlaying = false;
	/// <summary>
	/// Set when a skill starts and cleared only when the base skill check fails, so puppets can
	/// tell a skill that started then stopped.
	/// </summary>
	protected bool isStartSkill = false;

	//ダメージカット率
	private float damageCutRatio;

	//アクションスキルダメージ増加率
	private float actionSkillUpRatio;

	//移動速度増加率
	private float moveUpRatio;

	//攻撃速度増加率
	private float atkSpeedUpRatio;

	/// <summary>
	/// Stored values are percentages: 30 gives 0.3.
	/// </summary>
	public float GetDamageCutRatio(){return damageCutRatio * 0.01f;}
	public float GetActionSkillUpRatio(){return actionSkillUpRatio * 0.01f;}
	public float GetMoveUpRatio(){return moveUpRatio * 0.01f;}
	public float GetAtkSpeedUpRatio(){return atkSpeedUpRatio * 0.01f;}

	public override bool IsBad()
	{
		return false;
	}

	//==================================================
	//関数
	//==================================================
	protected override void UpdateTimer()
	{
		//-1なら時間制限なし. 0以上なら時間制限あり
		if (this.hit.Num1 < 0)
		{
			// A negative num1 makes the buff last until it is used.
			return;
		}
		//時間計算
		timer -= Singleton<TimeManager>.I.DeltaTime3D;

		// Destroyed on the frame the timer reaches zero or goes below.
		if (timer <= 0.0f )
		{
			Destroy(this);
		}
	}
	
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.statusId = (int)Refer.Status.DoubleSwordPursuitSuccessBuff;
        // num2 of the applying hit chooses the visual effect.
        int effectId = hit.num2;
        this.DestoryEffect();
		base.Setup(owner, hit, effectId);
		int index = hit.orderId + 1;
		// The bonuses come from the next row in the same attack: value for damage cut, num0 for
		// skill damage, num1 for move speed and num2 for attack speed.
		AttackTable.HitData statusHitData = AttackTable.Datas[hit.attackId].hitDatas[index];
		this.damageCutRatio = statusHitData.value;
		this.actionSkillUpRatio = statusHitData.num0;
		this.moveUpRatio = statusHitData.num1;
		this.atkSpeedUpRatio = statusHitData.num2;
	}

	public override void OnActionSkillRestart()
	{
		this.isPlaying = false;
	}

	public override void OnActionSkillStart()
	{
		this.isPlaying = true;
		this.isStartSkill = true;
	}
	/// <summary>
	/// Consumes the buff only when the base check passes and a skill is in progress. Puppets also
	/// pass when no skill started at all.
	/// </summary>
	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		//基底クラスでスキル発動条件を満たしているかチェックする.
		if (!base.OnActionSkillFinish(skill))
		{
			this.isPlaying = false;
			this.isStartSkill = false;
			return false;
		}
		
		// Puppets refuse only when a skill started and then stopped.
		if (this.owner.IsPuppet)
		{
			if ( !this.isPlaying && this.isStartSkill)
			{
				return false;
			}
		}
		else
		{
			if(!this.isPlaying)
			{
				return false;
			}
		}

		// ステータス削除
		if (this.owner != null)
		{
			// The status is removed from the owner's list and also ended directly.
			this.owner.RemoveStatus(Refer.Status.DoubleSwordPursuitSuccessBuff);
		}
		this.End();
		
		return true;	
	}
}
