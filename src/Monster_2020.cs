/*
 * A boss whose behaviour branches on MonsterAi, with values matching AiType: 0, 1 and 2. Under AI
 * 2 it cannot turn, walks or runs straight ahead during play, and each frame shoves opposing
 * characters that fall behind its front edge back onto that edge. Under AI 1 and 2, hits from
 * behind are guarded, and the AI's "EnableAngry" flag is set once when HP falls to angryRate.
 * Private helpers take an object[] whose slots are cast in a fixed order. They draw a fan area,
 * grab nearby friends at a bone, damage the grabbed ones, and hit the grabbed or nearby ones
 * before releasing them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_2020 : BossMonster
{
	public enum AiType
	{
		Muscle = 0,
		Nightmare = 1,
		NightmareMoving = 2
	}

	public enum StateID
	{
		GetAngry = 45,
		Max = 46
	}

	/// <summary>
	/// Fan area built by CreateAreaFan; it is destroyed when that method runs again and erased in
	/// OnActionEnd.
	/// </summary>
	private AngleArea howlingArea;

	/// <summary>
	/// HP fraction at or below which anger starts. It is set to 0 after it fires so that it fires
	/// only once.
	/// </summary>
	private float angryRate = 0.3f;

	protected override void Awake()
	{
		base.Awake();
		RotateSpeed = 3f;
		isLookDamage = false;
	}

	protected override void Start()
	{
		base.Start();
		switch (MonsterAi)
		{
		case 2:
			// AI 2 never rotates; its heading stays fixed and UpdatePosition drives it along
			// myTransform.forward.
			RotateSpeed = 0f;
			break;
		}
		if (stageEnemyData != null && 0 < stageEnemyData.data.val2)
		{
			// val2 is read as a percentage, so a val2 of 30 gives 0.3. Zero or negative keeps the
			// 0.3 default.
			angryRate = (float)stageEnemyData.data.val2 * 0.01f;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (MonsterAi != 2)
		{
			return;
		}
		List<Character> validCharas = Singleton<CharacterManager>.I.GetValidCharas();
		for (int i = 0; i < validCharas.Count; i++)
		{
			Character character = validCharas[i];
			if (character.TeamID == base.TeamID || character.characterController == null)
			{
				continue;
			}
			// The front edge is the point one controller radius ahead of the centre. Both vectors
			// are flattened so only the ground plane counts.
			Vector3 frontPosition = myTransform.position + myTransform.forward * characterController.radius;
			Vector3 toCharacter = character.myTransform.position - frontPosition;
			toCharacter.y = 0f;
			Vector3 right = myTransform.right;
			right.y = 0f;
			// Both inputs lie in the XZ plane, so the cross product points only along Y. Its sign
			// tells which side of the front line the character is on: negative means ahead. Its
			// size divided by the length of right is the distance to that line. Example: with
			// right=(1,0,0) and toCharacter=(0,0,-2), cross.y is 2, so the push is 2 and the
			// character lands on the edge.
			Vector3 crossVector = Vector3.Cross(right, toCharacter);
			if (!(crossVector.y < 0f))
			{
				float pushDistance = Mathf.Sqrt(crossVector.sqrMagnitude / right.sqrMagnitude);
				character.characterController.Move(myTransform.forward * pushDistance);
			}
		}
		// The monster is pinned to height 0 after the pushes.
		Vector3 position = myTransform.position;
		position.y = 0f;
		myTransform.position = position;
	}

	public override void UpdatePosition()
	{
		if (MonsterAi == 2 && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
		{
			base.MoveDirection = myTransform.forward;
			// Walk speed is used normally and run speed while angry. For AI 2, GetRunSpeed doubles
			// the run speed.
			base.MoveSpeed = ((!IsAngry) ? ((float)GetWalkSpeed()) : ((float)GetRunSpeed()));
		}
		base.UpdatePosition();
	}

	public override float GetRunSpeed()
	{
		if (MonsterAi == 2)
		{
			return base.GetRunSpeed() * 2f;
		}
		return base.GetRunSpeed();
	}

	public override int AddHp(int num, bool forceHeal = false, bool isHotSpringsHeal = false)
	{
		// base.AddHp receives only num and forceHeal.
		int result = base.AddHp(num, forceHeal);
		// Requires the monster to be alive and the threshold not yet used. With angryRate 0.3, an
		// HpRate of 0.3 or lower triggers it. AI 0 never zeroes angryRate, so it keeps checking
		// without effect.
		if (0 < Hp && 0f < angryRate && HpRate <= angryRate)
		{
			switch (MonsterAi)
			{
			case 1:
			case 2:
			{
				EnemyAIController enemyAIController = controller as EnemyAIController;
				if (null != enemyAIController)
				{
					enemyAIController.aiRuntimeController.SetBool("EnableAngry", true);
				}
				angryRate = 0f;
				break;
			}
			}
		}
		return result;
	}

	public override void Death()
	{
		base.Death();
		// Anyone still held is let go when the monster dies.
		ReleaseChara();
	}

	protected override bool CanKnockBack()
	{
		return false;
	}

	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, !damage.IsRollOver, base.PopDamageEffectInfo());
	}

	public override int Damage(DamageData damage)
	{
		switch (MonsterAi)
		{
		case 1:
		case 2:
			// The hit is cancelled when it is not slip damage and the attacker is behind. A
			// critical hit still lands, but only when the player's isNewHitSpecification flag is
			// set. The cancelled hit keeps IsGuard=true with zero normal and element damage before
			// going to base.Damage.
			if (!damage.IsSlipDamage && IsBackWithNightmare(damage.Attacker) && (!damage.IsCritical || !Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification))
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0f);
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
			break;
		}
		return base.Damage(damage);
	}

	/// <summary>
	/// Returns true when the attacker lies more than 90 degrees from forward. The vector is not
	/// flattened, so height also counts; an attacker directly behind gives 180. A null object
	/// returns false.
	/// </summary>
	protected bool IsBackWithNightmare(StageObject obj)
	{
		if (null == obj)
		{
			return false;
		}
		Vector3 myForward = myTransform.forward;
		Vector3 toObject = obj.myTransform.position - myTransform.position;
		float angleToObject = Vector3.Angle(myForward, toObject);
		return 90f < Mathf.Abs(angleToObject);
	}

	public override float GetMoveToActionRotationSpeed()
	{
		return 1f;
	}

	private void Shake()
	{
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake(new Vector3(0f, 0.1f, 0f), 0.5f, true, false);
	}

	/// <summary>
	/// true starts a forced move with the player using -5; false stops it.
	/// </summary>
	private void Attracted(bool isValid)
	{
		if (isValid)
		{
			StartForceMoveWithPlayer(-5f, 0f, null);
		}
		else
		{
			StopForceMoveWithPlayer();
		}
	}

	private void CreateAreaFan(object[] args)
	{
		if (howlingArea != null)
		{
			Object.Destroy(howlingArea.gameObject);
			howlingArea = null;
		}
		// args: [0] is a bool that says whether to create, [1] is the fan angle, [2] is the
		// radius. Passing false only removes the old area.
		bool isCreate = (bool)args[0];
		if (isCreate)
		{
			float fanDegree = (float)args[1];
			float fanRadius = (float)args[2];
			howlingArea = CreateAngleArea(fanDegree, fanRadius, 0f, Color.red);
		}
	}

	/// <summary>
	/// args: [0] is the bone name, [1] is the range. Nothing happens if the bone is not found. The
	/// catch centre is midway between the monster and the bone. Each friend that is original or
	/// standalone and whose centre is within the range is caught; a range of 3 compares squared
	/// distance against 9.
	/// </summary>
	private void CatchChara(object[] args)
	{
		string boneName = (string)args[0];
		float catchRange = (float)args[1];
		Transform catchBone = SearchTransform(boneName);
		if (!(catchBone == null))
		{
			SetCatchTransform(catchBone);
			Vector3 catchCenter = (myTransform.position + CatchTransform.position) * 0.5f;
			List<Character> validFriends = Singleton<CharacterManager>.I.SearchValidFriends();
			for (int i = 0; i < validFriends.Count; i++)
			{
				Character character = validFriends[i];
				if ((character.IsOriginal || character.IsStandalone) && (character.GetCenterPosition() - catchCenter).sqrMagnitude < catchRange * catchRange)
				{
					CatchCharacter(character);
				}
			}
		}
	}

	private void ReleaseChara()
	{
		ReleaseAllCatchCharacter();
	}

	/// <summary>
	/// Builds one box collision from currentAttack and attackId, then hurts each held character at
	/// its weak point. Nothing happens when no one is held.
	/// </summary>
	private void CatchDamage(int attackId)
	{
		Character[] catchCharacters = GetCatchCharacters();
		if (catchCharacters == null)
		{
			return;
		}
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty);
		for (int i = 0; i < catchCharacters.Length; i++)
		{
			Character character = catchCharacters[i];
			character.BeHurt(character.GetWeakPointTransform(this).gameObject, attackCollision);
		}
	}

	/// <summary>
	/// args: [0] is the attack id, [1] is the bone name, [2] is the range. Characters already held
	/// are hit wherever they are, and other original or standalone friends are hit within range of
	/// the bone midpoint. If the bone is missing, no one is hit. The collision is still built and
	/// all holds are released in either case.
	/// </summary>
	private void Stump(object[] args)
	{
		int attackId = (int)args[0];
		string boneName = (string)args[1];
		float stumpRange = (float)args[2];
		Transform stumpBone = SearchTransform(boneName);
		List<Character> hitTargets = new List<Character>();
		if (null != stumpBone)
		{
			Vector3 stumpCenter = (myTransform.position + stumpBone.position) * 0.5f;
			Character[] catchCharacters = GetCatchCharacters();
			List<Character> validFriends = Singleton<CharacterManager>.I.SearchValidFriends();
			for (int i = 0; i < validFriends.Count; i++)
			{
				Character character = validFriends[i];
				if ((character.IsOriginal || character.IsStandalone) && ((catchCharacters != null && System.Linq.Enumerable.Contains(catchCharacters, character)) ? true : ((character.GetCenterPosition() - stumpCenter).sqrMagnitude < stumpRange * stumpRange)))
				{
					hitTargets.Add(character);
				}
			}
		}
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty);
		for (int j = 0; j < hitTargets.Count; j++)
		{
			Character hitCharacter = hitTargets[j];
			hitCharacter.BeHurt(hitCharacter.GetWeakPointTransform(this).gameObject, attackCollision);
		}
		ReleaseAllCatchCharacter(true);
	}

	protected override void Angry(float time)
	{
		// Anger runs through a dedicated StoneGolemStateGetAngry state that plays the given action
		// path for the given time. BaseAngry gives access to the inherited behaviour.
		StoneGolemStateGetAngry stoneGolemStateGetAngry = new StoneGolemStateGetAngry(this);
		stoneGolemStateGetAngry.Setup(time, "act_12020011");
		base.StateContext.SetState(stoneGolemStateGetAngry);
	}

	public void BaseAngry(float time)
	{
		base.Angry(time);
	}

	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter(target);
		// A zero scale hides the caught character while it is held.
		target.myTransform.localScale = Vector3.zero;
	}

	public void MoveRotateEasing(object[] args)
	{
		// args: [0] is the angle, [1] is the time, [2] is the range. They are ignored unless the
		// current state is a CharacterStateAction.
		float easingAngle = (float)args[0];
		float easingTime = (float)args[1];
		float rotateRange = (float)args[2];
		CharacterStateAction characterStateAction = base.StateContext.CurrentState as CharacterStateAction;
		if (!(characterStateAction == null))
		{
			characterStateAction.StartMoveRotateEasing(easingAngle, easingTime, rotateRange);
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		if (howlingArea != null)
		{
			EraseAngleArea(howlingArea, 0f);
			howlingArea = null;
		}
	}
}
