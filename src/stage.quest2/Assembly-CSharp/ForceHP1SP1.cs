/*
 * Floor effect that drops a player's SP to 1 and, 0.4 seconds later, a character's HP to 1. It
 * uses absolute damage that ignores damage cuts. Characters that are damage-immune, in the middle
 * of a skill or dead are not affected.
 */
using System.Collections;
using UnityEngine;

public class ForceHP1SP1 : AffectingFloor
{
	protected override void Affect(AffectingObject.TargetParam tParam)
	{
		if (tParam == null)
		{
			return;
		}
		StartCoroutine(ProcHP1SP1(tParam));
	}

	private IEnumerator ProcHP1SP1(AffectingObject.TargetParam tParam)
	{
		if (tParam == null)
		{
			yield break;
		}
		Character chara = tParam.chara;
		Player player = tParam.player;
		if (player != null && (int)player.Sp > 1)
		{
			// Damage of Sp - 1 leaves exactly 1: Sp 40 takes 39. Sp already at 1 skips both this
			// step and the wait.
			SpDamageData spDamageData = new SpDamageData((int)player.Sp - 1, true, Refer.AttackTarget.Myself, default(Vector3));
			player.SpDamage(spDamageData);
			yield return new WaitForSeconds(0.4f);
		}
		if (chara != null && chara.Hp > 1)
		{
			DamageData damageData = new DamageData();
			// Hp 500 takes 499 and is left at 1. A character already at Hp 1 is skipped by the
			// check above.
			damageData.DamageValue = chara.Hp - 1;
			damageData.IsIgnoreDamageCut = true;
			damageData.IsAbsoluteDamage = true;
			damageData.HitSE = SoundManager.SE.damage;
			chara.Damage(damageData);
		}
	}

	protected override bool IsAffectTarget(AffectingObject.TargetParam tParam)
	{
		if (tParam == null)
		{
			return false;
		}
		Character character = tParam.chara;
		if (character.IsNoDamage || character.IsSkillPlaying || character.IsDead())
		{
			return false;
		}
		return true;
	}
}
