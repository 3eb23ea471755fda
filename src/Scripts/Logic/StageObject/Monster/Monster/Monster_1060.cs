/*
 * Counts down a wince timer each frame and returns the monster to idle on the owner's copy once it
 * runs out, and fires AI triggers when damage comes from just-guard or parry skills.
 */
using UnityEngine;



public class Monster_1060 : MiddleMonster
{
	/// <summary>怯んだ時間</summary>
	private float winceTime = 0f;


	/// <summary>怯みモーションの再生時間を設定</summary>
	/// <param name="time">再生時間_秒</param>
	private void SetWinceTime(float time)
	{
		this.winceTime = time;
	}

	protected override void Update()
	{
		base.Update();
		this.UpdateWince();
	}
	/// <summary>怯みに関する処理の更新</summary>
	private void UpdateWince()
	{
		//	怯み時間が残っている時
		if (this.winceTime > 0f)
		{
			// Idle is called only on the frame the timer crosses zero; after that the timer stays
			// at or below zero and the check no longer passes.
			this.winceTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if (this.winceTime <= 0f)
			{
				//	ownerで、待機モーション指定
				if (this.IsOriginal || this.IsStandalone)
				{
					this.Idle(false);
				}
			}
		}
	}

	/// <summary>被弾時の処理</summary>
	/// <param name="damage">被ダメージ情報</param>
	/// <returns>ダメージ量</returns>
	public override int Damage(DamageData damage)
	{
		//	親クラスを実行
		int damageValue = base.Damage(damage);
		//	弾きガード成功時のトリガーを実行
		if (InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.JustGuard))
		{
			//	弾きガードのトリガーを実行
			this.OnMessageTrriger("OnDamageJustGuard");
		}
		//	パリィ成功時のトリガーを実行
		if (InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.Parry))
		{
			//	パリィトリガーを実行
			this.OnMessageTrriger("OnDamageParry");
		}
		return damageValue;
	}
}
