/*
 * A buff that shows an effect while normal attacks are changed. Setup picks where the effect
 * attaches from num1 of the attack's second hit entry, then the base Setup plays effect num0.
 * PlayEffect either plays the effect on the ground, or creates it once under the chosen transform,
 * with placement set by isDependEffect. The duration goes through the owner's buff time.
 */
using UnityEngine;

// シャドウクローンスキル「那由多の鞭」.
// 通常攻撃モーションを変化させる.
public class CharacterStatusChangeNormalAttack : CharacterStatus
{
	private int buffEffectId;
	private bool isPlayEffectGround;
	private Transform effectAttachTrans;
	private bool isDependEffect;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		var data	= AttackTable.Datas[hit.attackId];
		// Index 1 is read directly, so the attack needs at least two hit entries.
		var statusData	= data.hitDatas[1];	// 1本目がチャージ1段目status判定.
		buffEffectId = hit.num0;

		{
			// The chest transform stays in place for unlisted values, and for the hand and ground
			// choices when the owner is not a player.
			effectAttachTrans = owner.statusTransform;
			this.isPlayEffectGround = false;
			var player = owner as Player;
			switch(statusData.num1)
			{
			case 0:
				effectAttachTrans = owner.statusTransform;
				this.isDependEffect = true;	// for PC版
				this.isPlayEffectGround = false;
				break;

			case 1: // 右手
				if(player != null)
				{
					effectAttachTrans = player.AttachHandR;
					this.isDependEffect = false;	// for PC版
					this.isPlayEffectGround = false;
				}
				break;

			case 2: // 左手
				if(player != null)
				{
					effectAttachTrans = player.AttachHandL;
					this.isDependEffect = false;	// for PC版
					this.isPlayEffectGround = false;
				}
				break;

			case 3: // 足元
				if(player != null)
				{
					this.isPlayEffectGround = true;
				}
				break;

			case 4: // 胸
				{
					effectAttachTrans = owner.statusTransform;
					this.isDependEffect = false;

					this.isPlayEffectGround = false;
				}
				break;
			}
		}

		base.Setup(owner, hit, buffEffectId);
		statusId = (int)Refer.Status.ChangeNormalAttack;
	}

	protected override void PlayEffect(int id)
	{
		if (!this.gameObject.activeInHierarchy) {
			// 自分が非表示の時は何もしない.
			return;
		}
		if(this.isPlayEffectGround)
		{
			this.PlayEffectGround(id);
			return;
		}
		
		// Created only when the effect is missing or destroyed.
		if(effect == null || effect.IsDestroyed)
		{
			effect = Singleton<EffectManager>.I.Create(id, effectAttachTrans);
			if (effect != null)
			{
				effect.Parent = effectAttachTrans;
				if (isDependEffect)
				{
					effect.LocalPosition = Vector3.zero;
					effect.LocalScale = Vector3.one;
					// for PC版で胴が回転. PC版エフェクトのデータが問題なのか、規定値が逆になっている. 配置済みのデータ変更が必要になるので、対応見送り.
					effect.isDependRotation = false;
				}
				else
				{
					effect.LocalScale = Vector3.one * owner.GetRadius();
					// Placed at the transform's origin with identity rotation.
					effect.LocalPosition = Vector3.zero;
					effect.LocalRotation = Quaternion.identity;
					effect.LocalScale = Vector3.one;
				}
			}
		}
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		// The base time is adjusted by the owner's buff time.
		return owner.GetBuffTime(time);
	}

	public override bool IsBad() { return false; }
}
