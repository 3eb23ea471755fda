/*
 * Draws a fan-shaped fire breath area and damages characters inside it over and over until the
 * area is cleared. CreateFireBreath replaces any existing area. FireBreathDamage starts a
 * coroutine that rearms itself every spaceTime seconds. OnActionEnd erases the area, and the
 * coroutine then exits at its next tick because fireBreathArea is null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_2078 : BossMonster
{
	AngleArea fireBreathArea;
	protected override bool IsNewAngleArea()
	{
		return true;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		ClearFireBreath();
	}

	/// <summary>
	/// args must hold angle, radius and height as float, the colour as Vector3 and alpha as float,
	/// in that order; any other boxed type throws on unboxing.
	/// </summary>
	void CreateFireBreath(object[] args)
	{
		float angle = (float)args[0];				// 扇の開き角度
		float radius = (float)args[1];				// 扇の半径
		float height = (float)args[2];				// 扇の高さ
		Vector3 color = (Vector3)args[3];			// 描画する扇の色(黄色だと思うので0-1で)
		float alpha = (float)args[4];				// 描画する扇の透過度

		// Clearing first keeps only one area alive at a time.
		ClearFireBreath();
		fireBreathArea = CreateAngleArea(angle, radius, height, new Color(color.x, color.y, color.z, alpha));
	}

	void ClearFireBreath()
	{
		if(fireBreathArea == null)
			return;

		EraseAngleArea(fireBreathArea, 0);
		fireBreathArea = null;
	}

	void FireBreathDamage(object[] args)
	{
		int attackId = (int)args[0];				// ダメージ判定用のIDを連続して同じダメージを入らないように受け渡す。
		float spaceTime = (float)args[1];			// ダメージ判定を再度与えるまでの時間(指定しない場合は0.2とか)

		StartCoroutine(FireDamageImp(attackId, spaceTime));
	}

	IEnumerator FireDamageImp(int attackId, float spaceTime)
	{
		// Each tick checks the area and currentAttack again, so either one becoming null ends the
		// chain.
		if(fireBreathArea == null)
			yield break;
		if(currentAttack == null)
			yield break;

		List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOtherTeamId);
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.zero, string.Empty);
		for(int i = 0;i < charas.Count;i++) {
			Character chara = charas[i];
			if(chara == null) continue;
			if(chara.IsDead()) continue;
			Player player = chara as Player;
			if(player != null && (player.IsReturning || player.IsAppearing)) continue;

			chara.BeHurt(chara.gameObject, ac);
		}

		yield return new WaitForSeconds(spaceTime);

		// The coroutine starts a fresh copy of itself after the wait instead of looping.
		StartCoroutine(FireDamageImp(attackId, spaceTime));
	}
}
