/*
 * Draws enemies toward the owner. For each enemy that has a target but no hate entry for the
 * owner, it adds one with zero accumulation and zero volatilization, and it plays an effect chosen
 * from hit.num2.
 */
using UnityEngine;

public class CharacterStatusForceTarget : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// A num2 of 0, or below -1, keeps -1.
		int Effect = -1;
		if (hit.num2 == -1)
		{
			Effect = 2830; // 何もなし
		}
		else if (0 < hit.num2)
		{
			Effect = hit.num2;
		}
		base.Setup(owner, hit, Effect);

		this.statusId = (int)Refer.Status.ForceTarget;

		// Enemies that already hold an entry for the owner, or have no target, are left as they
		// are.
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies(false))
		{
			if (enemy.targetObject != null)
			{
				if (!enemy.ContainsHateMap(owner))
				{
					var hmap = enemy.HateMap;
					Character chara = this.owner;
					Hate hate = new Hate();
					hate.Accumulation = 0f;
					hate.Volatilization = 0f;
					hmap.Add(new Character.HateWrapper(chara, hate));

					continue;
				}
			}
		}

	}

	public override bool IsBad()
	{
		return false;
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override float GetEffectTime()
	{
		// デフォ時間を取得
		var time = base.GetEffectTime();

		// キャラの効果時間アップで補正して結果を返す
		return this.owner.GetBuffTime(time);
	}

	protected override void PlayEffect(int id)
	{
		if (hit.statVal1 > 0)
		{
			// 従来のヘイトを引きつける状態異常
			base.PlayEffect(id);
		}
		else
		{
			// 従来のスキルベースのヘイト状態異常
			PlayEffectGround(id);
		}
	}
}
