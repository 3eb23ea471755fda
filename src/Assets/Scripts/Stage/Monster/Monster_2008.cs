/*
 * Drives a boss that switches between attack modes and can grab player characters. The current
 * mode is mirrored into the AI graph's "AttackMode" parameter. "ActionCount" counts finished
 * actions and is reset on every mode change. Entering mode 0 fires three satellite bullets, and
 * leaving any mode releases them. StartCatch opens a capture window that Update enforces each
 * frame, and CatchDamage hits the caught and nearby characters before releasing them. Idle, walk,
 * damage, stun and death motions use their Act4 variants whenever the mode is not 0.
 */
using AISystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Monster_2008 : BossMonster
{
	/// <summary>
	/// Stays null until the AI runtime controller exposes the parameter; Update keeps retrying the
	/// lookup while it is null.
	/// </summary>
	private IntParameter attackModeParameter;
	
	private IntParameter actionCountParametert;

	/// <summary>
	/// Already multiplied by the stage scale; any value of zero or below turns off the capture
	/// sweep in Update.
	/// </summary>
	private float catcherRadius;
	
	/// <summary>
	/// Mode 0 is the satellite mode; every other value selects Act4 motions.
	/// </summary>
	private int attackMode;

	/// <summary>
	/// Owned by the current mode; OnModeChange releases and clears the list before doing anything
	/// else.
	/// </summary>
	private List<SatelliteBulletController> sateliteBullets = new List<SatelliteBulletController>();

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		EnemyAIController ec = (this.controller as EnemyAIController);
		if (null != ec && null != ec.aiRuntimeController)
		{
			this.attackModeParameter = (ec.aiRuntimeController.controller.GetParameter("AttackMode") as IntParameter);
			if (null != this.attackModeParameter)
			{
				this.attackModeParameter.Value = this.attackMode;
			}

			this.actionCountParametert = (ec.aiRuntimeController.controller.GetParameter("ActionCount") as IntParameter);
			if (null != this.actionCountParametert)
			{
				this.actionCountParametert.Value = 0;
			}
		}

		// Runs the mode setup for the initial mode, so with the default 0 the satellites spawn at
		// start.
		this.OnModeChange(attackMode);
	}

	protected override void Update()
	{
		base.Update();

		EnemyAIController ec = (this.controller as EnemyAIController);
		// This block runs only on frames where the parameter is still missing; once it is found,
		// it is never re-entered.
		if (null != ec && null != ec.aiRuntimeController && null == this.attackModeParameter)
		{
			this.attackModeParameter = (ec.aiRuntimeController.controller.GetParameter("AttackMode") as IntParameter);
			if (null != this.attackModeParameter)
			{
				this.attackModeParameter.Value = this.attackMode;
			}

			this.actionCountParametert = (ec.aiRuntimeController.controller.GetParameter("ActionCount") as IntParameter);
			if (null != this.actionCountParametert)
			{
				this.actionCountParametert.Value = 0;
			}

			this.SetHitMode(true);
			this.ReleaseAllCatchCharacter(false);
			Idle(false);
		}

		if (0f < this.catcherRadius && null != CatchTransform)
		{
			// Capture centre is the midpoint of root and bone, e.g. root (0,0,0) and bone (0,0,4)
			// give (0,0,2).
			Vector3 center = (myTransform.position + CatchTransform.position) * 0.5f;

			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach (Character friend in friends)
			{
				if (!friend.IsOriginal && !friend.IsStandalone)
					continue;

				if (friend.IsPredation())
					continue;

				// Compares squared values to avoid a square root, e.g. radius 3 catches anything
				// closer than 9 squared units.
				float squaredDistance = (friend.GetCenterPosition() - center).sqrMagnitude;
				if (squaredDistance < this.catcherRadius * this.catcherRadius)
				{
					CatchCharacter(friend);
				}
			}
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Reset to 0 by OnModeChange, so the AI sees the number of actions finished in the current
		// mode.
		if (null != this.actionCountParametert)
		{
			this.actionCountParametert.Value += 1;
		}

		SetHitMode(true);
	}

	/// <summary>
	/// Expects args as {bone name string, unscaled float radius}; other types make the casts throw.
	/// Earlier captures are released first, and a missing bone returns early, leaving catcherRadius
	/// unchanged.
	/// </summary>
	void	StartCatch(object[] args)
	{
		string searchBoneName = (string)args[0];
		float radius = (float)args[1];

		this.ReleaseAllCatchCharacter(false);

		Transform catchTransform = SearchTransform(searchBoneName, false);
		if (null == catchTransform)
			return;

		this.SetCatchTransform(catchTransform);

		// E.g. scale 1.5 and radius 2 give a capture radius of 3.
		this.catcherRadius = stageEnemyData.param.scale * radius;
	}

	void	EndCatch()
	{
		this.catcherRadius = 0f;
	}

	void	ReleaseChara()
	{
		// Zeroing the radius first stops the next Update from grabbing the released characters
		// again.
		this.EndCatch();
		this.ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// Expects args as {attack id, bone name, radius}. Targets are the caught characters plus any
	/// friend inside the radius. If the bone is missing there are no targets, but the captures are
	/// still released.
	/// </summary>
	public void	CatchDamage(object[] args)
	{
		int attackId = (int)args[0];
		string catchTransformName = (string)args[1];
		float catchRadius = (float)args[2];
		Transform catchTransform = SearchTransform(catchTransformName, false);

		List<Character> target = new List<Character>();
		if (null != catchTransform)
		{
			Vector3 center = (this.myTransform.position + catchTransform.position) * 0.5f;
			Character[] catched = this.GetCatchCharacters();

			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach (Character friend in friends)
			{
				if (!friend.IsOriginal && !friend.IsStandalone)
					continue;

				if (catched.Contains(friend))
				{
					target.Add(friend);
				}
				else
				{
					float squaredDistance = (friend.GetCenterPosition() - center).sqrMagnitude;
					if (squaredDistance < catchRadius * catchRadius)
					{
						target.Add(friend);
					}
				}
			}
		}

		{
			// One collision is created and shared by every target hit below.
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, this.currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
			foreach (Character chara in target)
			{
				chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
			}
			this.ReleaseChara();
		}
	}

	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter(target);

		// Zero scale makes the grabbed character invisible while it is held.
		target.myTransform.localScale = Vector3.zero;
	}

	SatelliteBulletController ShootSatelliteBullet(float rotateY)
	{
		BulletController bulletController = this.Shoot(1, 49, 2.0f, 0f, string.Empty, Vector3.zero, false, 0f, 10f, false, false);
		// Null when the fired bullet is not a satellite bullet; callers skip null.
		SatelliteBulletController satelliteBullet = (bulletController as SatelliteBulletController);
		if (null != satelliteBullet)
		{
			satelliteBullet.DefaultAngle = rotateY;
		}
		return satelliteBullet;
	}

	public void	ModeChange(int mode)
	{
		string actionName = string.Empty;
		if (mode == 0)
		{
			actionName = "act_12008035";
		}
		else
		{
			actionName = "act_12008005";
		}

		// Requesting the mode that is already current does nothing.
		if (this.attackMode != mode)
		{
			MonsterStateModeChange modeChange = new MonsterStateModeChange(this);
			modeChange.Setup(mode, actionName, 0f);
			this.StateContext.SetState(modeChange);
		}
	}

	public override void OnModeChange(int id)
	{
		foreach (SatelliteBulletController controller in this.sateliteBullets)
		{
			controller.Release();
		}
		this.sateliteBullets.Clear();

		// Mode 0 takes its attack from enemy skill slot 3 and spreads the satellites evenly at 0,
		// 120 and 240 degrees.
		if (id == 0)
		{
			int skillId = this.GetEnemySkillId(3);
			ActionSkillTable.Data data = ActionSkillTable.Datas[skillId];
			int atkId = data.attackIds[0];
			this.currentAttack = AttackTable.Datas[atkId];

			SatelliteBulletController normal = this.ShootSatelliteBullet(0f);
			if (null != normal)
			{
				this.sateliteBullets.Add(normal);
			}

			normal = this.ShootSatelliteBullet(120f);
			if (null != normal)
			{
				this.sateliteBullets.Add(normal);
			}

			normal = this.ShootSatelliteBullet(240f);
			if (null != normal)
			{
				this.sateliteBullets.Add(normal);
			}
		}

		this.attackMode = id;
		if (null != this.attackModeParameter)
		{
			this.attackModeParameter.Value = this.attackMode;
		}

		if (null != this.actionCountParametert)
		{
			this.actionCountParametert.Value = 0;
		}
	}

	public override void PlayMotionIdle()
	{
		base.PlayMotionIdle();

		currentAnimationName = GetMotionName((attackMode != 0)?MotionNo.Act4Idle:MotionNo.Idle);
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionWalk()
	{
		base.PlayMotionWalk();

		string destName = GetMotionName((attackMode != 0) ? MotionNo.Act4Walk : MotionNo.Walk);
		// If the Act4 or normal walk clip is missing, the previous animation keeps playing.
		if (animation.GetClip(destName) != null)
		{
			currentAnimationName = destName;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	public override void PlayMotionDamage()
	{
		base.PlayMotionDamage();

		currentAnimationName = GetMotionName((attackMode != 0) ? MotionNo.Act4Damage : MotionNo.Damage);
		animation.CrossFade(currentAnimationName);
	}

	public override void PlayMotionIdleStun()
	{
		base.PlayMotionIdleStun();

		currentAnimationName = GetMotionName((attackMode != 0) ? MotionNo.Act4IdleStun : MotionNo.IdleStun);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Does not call the base method and only picks the mode-dependent clip.
	/// </summary>
	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName((attackMode != 0) ? MotionNo.Act4Die : MotionNo.Die);
		Motion.CrossFade(animation, currentAnimationName);
	}
}
