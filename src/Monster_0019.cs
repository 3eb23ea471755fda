/*
 * A monster that, on AI 0 or 2, idles in a mimicry pose until it is first given a target, and that
 * breathes fire through a fan-shaped area. CreateFireBreath builds or erases the area from an args
 * array. While the area exists, the FireDamage coroutine waits half an interval, damages
 * characters and stage objects inside it, waits the other half, and restarts itself as long as the
 * same area is still current. The area is erased on death or by ErasefireBreathArea. Private
 * helpers switch the rotate speed between 1 and 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// アギト
public class Monster_0019 : LowMonster
{
	private AngleArea fireBreathArea;
	private bool isInitialIdle = true;
	private bool mimicryFlag = true;

	protected override void Awake()
	{
		base.Awake();
		RotateSpeed = 5.0f;
		isInitialIdle = true;
	}


	public override void PlayMotionIdle()
	{
		string s = string.Empty;
		// AI 0 and 2 crossfade the mimicry loop until mimicryFlag is cleared; other AIs play plain
		// idle, with no fade the first time.
		if (MonsterAi == 0 ||
			MonsterAi == 2 )
		{
			if ( mimicryFlag == true ){
				s = "anm_10019005_l";
			}
			else {
				s = GetMotionName(MotionList.Name.anmIdle);
			}
			// Nothing plays if the chosen clip is missing from the animation.
			if (null != animation.GetClip(s))
			{
				currentAnimationName = s;
				Motion.CrossFade(animation, currentAnimationName);
			}
		}
		else
		{
			s = GetMotionName(MotionList.Name.anmIdle);
			if (null != animation.GetClip(s))
			{
				currentAnimationName = s;
				if (isInitialIdle)
				{
					Motion.Play(animation, currentAnimationName);
					isInitialIdle = false;
				}
				else
				{
					Motion.CrossFade(animation, currentAnimationName);
				}
			}
		}
	}

	private void SendMimicryDoneAction()
	{
		PlayActionPath("act_10019005_e");
	}

	/// <summary>指定時間かけて炎範囲を消す</summary>
	public void ErasefireBreathArea(float time)
	{
		if (null != fireBreathArea)
		{
			EraseAngleArea(fireBreathArea, time);
			fireBreathArea = null;
		}
	}

	/// <summary>
	/// args: [0] create flag, [1..3] floats for CreateAngleArea, [4] int attack id, [5] float
	/// interval; when erasing, [3] is the fade time.
	/// </summary>
	private void CreateFireBreath(System.Object[] args)
	{
		bool isCreate = (bool)args[0];
		if (isCreate)
		{
			fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
			StartCoroutine(FireDamage((int)args[4], (float)args[5]));
		}
		else
		{
			if (null != fireBreathArea)
			{
				EraseAngleArea(fireBreathArea, (float)args[3]);
				fireBreathArea = null;
			}
		}
	}

	private IEnumerator FireDamage(int attackID, float spaceTime)
	{
		// Captured so a replaced or erased area stops the damage chain.
		AngleArea area = fireBreathArea;
		yield return new WaitForSeconds(spaceTime * 0.5f);
		// 持続ダメージ中にインスタンス消えちゃったらエラーになるので
		if (null != fireBreathArea && area == fireBreathArea)
		{
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			List<StageObject> objs = fireBreathArea.GetStageObjectsInside(fireBreathArea.FilterOtherTeamId);

			// Each tick builds a collision that carries this monster's attack value and is marked
			// flying; hit data comes from currentAttack by attackID when there is one.
			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);

			// なんかへんなデータくるかもしれないことを考慮しておく
			if (null != currentAttack)
			{
				ac.hit = currentAttack.hitDatas[attackID];
			}

			foreach (Character chara in charas)
			{
				chara.BeHurt(chara.gameObject, ac);
			}

			foreach (StageObject obj in objs)
			{
				DamageData attackInfo = ac.CreateDamageData(obj.defence, false);
				obj.Damage(attackInfo);
			}

			// 次回ダメージ予約
			yield return new WaitForSeconds(spaceTime * 0.5f);
			// Example: with spaceTime 2, ticks land at 1 s, 3 s, 5 s and so on, 2 s apart.
			if (area == fireBreathArea) StartCoroutine(FireDamage(attackID, spaceTime));
		}
	}

	public override void OnCompleteDead()
	{
		base.OnCompleteDead();

		// 炎範囲を消す
		if (null != fireBreathArea)
		{
			EraseAngleArea(fireBreathArea, 0.25f);
			fireBreathArea = null;
		}
	}

	protected override void SetTargetObjectImpl(StageObject target)
	{
		// Any non-null target ends the mimicry pose for good; null leaves it as it is.
		if (target != null){
			// 対象物を変更するときは、ミミックフラグを落とす
			mimicryFlag = false;
		}
		
		base.SetTargetObjectImpl(target);
	}

	private void SetTargetRotateOn()
	{
		RotateSpeed = 1.0f;
	}

	private void SetTargetRotateOff()
	{
		RotateSpeed = 0;
	}

    private void SetLookupTargetAction()
    {
        PlayActionPath("act_10019006");
    }
}
