/*
 * Keeps a boss together with up to two companion monsters, held in a gold slot and a silver slot
 * next to a wrapper for the boss itself, and raises a re-pop flag on a timer while companions are
 * missing. Companions put themselves in a slot through SetGoldMonster or SetSilverMonster and
 * leave through the Remove methods. Each Update clears any slot whose monster has gone, then adds
 * frame time while the slots are empty enough and sets a bool parameter once the limit is reached.
 * The buff and effect methods send the same call to every non-null slot, and OnDestroy clears each
 * slot's effects before the base teardown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_2149 : BossMonster
{
	/// <summary>
	/// Name of the bool parameter that PopCompanion sets to true to request a re-pop.
	/// </summary>
	private static readonly string PrimaryKeyIsRePop = "ParameterKey_IsRePop";
	public static readonly string RePopActionName = "act_12149107";

	/// <summary>
	/// Seconds of accumulated DeltaTime3D needed before a re-pop request; 10 unless
	/// SetRePopCompanionTime replaces it.
	/// </summary>
	private float maxRePopCompanionTime = 10.0f;
	private float currentRePopCompanionTime;
	/// <summary>
	/// When false (the default), time is counted as soon as either slot is empty; once
	/// SetNotOneRePop sets it, time is counted only while both slots are empty.
	/// </summary>
	private bool isNotOneRePop;
	private List<EffectController> defenceEffectList = new List<EffectController>();

	public override string[] ForceExecActionObjectName()
	{
		return new string[]{
			"モンスター召喚",
			"モンスター召喚 Param設定",
			"モンスター召喚 Node設定",
		};
	}

	/// <summary>
	/// Running reuses the walk motion, so this boss has no separate run motion.
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	protected override void Start()
	{
		base.Start();
		// The boss wraps itself so its own buffs and effects are handled like the companions';
		// before Start this slot is null and every fan-out method skips it.
		myMonster = new CompanionMonster( this );
	}

	/// <summary>
	/// Only the limit changes; the running timer keeps its value, so a shorter limit can trigger a
	/// request on the next Update.
	/// </summary>
	public void SetRePopCompanionTime( float rePopTime )
	{
		maxRePopCompanionTime = rePopTime;
	}

	/// <summary>
	/// Replaces whatever wrapper the gold slot held with a new one around the given monster.
	/// </summary>
	public void SetGoldMonster( Monster_2155 monster )
	{
		goldMonster = new CompanionMonster( monster );
	}

	public void SetSilverMonster( Monster_2155 monster )
	{
		silverMonster = new CompanionMonster( monster );
	}

	/// <summary>
	/// Destroys the slot's buff effects and empties it; it reads the slot without a check, so it
	/// must only be called while the gold slot is set.
	/// </summary>
	public void RemoveGoldMonster()
	{
		goldMonster.RemoveAllEffect();
		goldMonster = null;
	}

	/// <summary>
	/// Same as RemoveGoldMonster for the silver slot, with the same requirement that the slot is
	/// set.
	/// </summary>
	public void RemoveSilverMonster()
	{
		silverMonster.RemoveAllEffect();
		silverMonster = null;
	}

	/// <summary>
	/// With both IsOriginal and IsStandalone false the flag is not raised, yet UpdateRepopCompanion
	/// still resets its timer after calling this.
	/// </summary>
	protected void PopCompanion()
	{
		if ( IsOriginal == false && IsStandalone == false ) {
			return;
		}
		SetParameter( PrimaryKeyIsRePop, true );
	}

	public void SetNotOneRePop()
	{
		isNotOneRePop = true;
	}

	private void UpdateRepopCompanion()
	{
		// A slot whose wrapped monster now compares as null is cleared first, so it counts as
		// empty in the test below.
		if ( goldMonster != null && goldMonster.Monster == null ) {
			RemoveGoldMonster();
		}
		if ( silverMonster != null && silverMonster.Monster == null ) {
			RemoveSilverMonster();
		}

		bool isRePop;
		// Example: gold alive and silver gone counts time under the default rule, but under the
		// isNotOneRePop rule nothing is counted until gold is gone too.
		if ( isNotOneRePop == true ) {
			isRePop = ( goldMonster == null && silverMonster == null );
		} else {
			isRePop = ( goldMonster == null || silverMonster == null );
		}
		if ( isRePop == true ) {
			// Time is added only while the condition holds and is not reset when a companion
			// returns, so a partial wait carries over to the next empty period.
			currentRePopCompanionTime += Singleton<TimeManager>.I.DeltaTime3D;
			if ( currentRePopCompanionTime >= maxRePopCompanionTime ) {
				PopCompanion();
				// Reset after each request, so with slots staying empty and the default limit a
				// request comes roughly every ten seconds.
				currentRePopCompanionTime = 0.0f;
			}
		}
	}

	/// <summary>
	/// Starts at true and ANDs in every present slot, so it answers whether all present wrappers
	/// carry a T status; with all three slots null it returns true, and a wrapper whose monster is
	/// gone makes it false.
	/// </summary>
	public bool HasMonstersBuff<T>() where T : CharacterStatus
	{
		bool has = true;
		if ( myMonster != null ) {
			has &= myMonster.HasStatus<T>();
		}
		if ( goldMonster != null ) {
			has &= goldMonster.HasStatus<T>();
		}
		if ( silverMonster != null ) {
			has &= silverMonster.HasStatus<T>();
		}
		return has;
	}

	/// <summary>
	/// Destroys the effect of each T status component on every present slot; the status components
	/// themselves remain.
	/// </summary>
	public void RemoveDefaultBuffEffect<T>() where T : CharacterStatus
	{
		if ( myMonster != null ) {
			myMonster.RemoveDefaultBuffEffect<T>();
		}
		if ( goldMonster != null ) {
			goldMonster.RemoveDefaultBuffEffect<T>();
		}
		if ( silverMonster != null ) {
			silverMonster.RemoveDefaultBuffEffect<T>();
		}
	}

	/// <summary>
	/// Plays the same one-shot effect on every present slot, each with a lifetime of 3.0 passed to
	/// SetLifeTime.
	/// </summary>
	public void CreateAddBuffEffect()
	{
		if ( myMonster != null ) {
			myMonster.CreateOneShotEffect( 16858, 3.0f );
		}
		if ( goldMonster != null ) {
			goldMonster.CreateOneShotEffect( 16858, 3.0f );
		}
		if ( silverMonster != null ) {
			silverMonster.CreateOneShotEffect( 16858, 3.0f );
		}
	}

	/// <summary>
	/// Mirrors CreateAddBuffEffect with a different effect id and the same 3.0 lifetime.
	/// </summary>
	public void CreateRemoveBuffEffect()
	{
		if ( myMonster != null ) {
			myMonster.CreateOneShotEffect( 16859, 3.0f );
		}
		if ( goldMonster != null ) {
			goldMonster.CreateOneShotEffect( 16859, 3.0f );
		}
		if ( silverMonster != null ) {
			silverMonster.CreateOneShotEffect( 16859, 3.0f );
		}
	}

	/// <summary>
	/// A slot whose Attack entry already holds an effect keeps it, so repeated calls never stack a
	/// second effect.
	/// </summary>
	public void CreateBigAttackEffect()
	{
		if ( myMonster != null ) {
			myMonster.AddBuffEffect( 16850, CompanionMonster.BuffEffectType.Attack );
		}
		if ( goldMonster != null ) {
			goldMonster.AddBuffEffect( 16850, CompanionMonster.BuffEffectType.Attack );
		}
		if ( silverMonster != null ) {
			silverMonster.AddBuffEffect( 16850, CompanionMonster.BuffEffectType.Attack );
		}
	}

	/// <summary>
	/// Destroys and clears each slot's Attack entry, which lets a later CreateBigAttackEffect
	/// attach a fresh one.
	/// </summary>
	public void RemoveBigAttackEffect()
	{
		if ( myMonster != null ) {
			myMonster.RemoveBuffEffect( CompanionMonster.BuffEffectType.Attack );
		}
		if ( goldMonster != null ) {
			goldMonster.RemoveBuffEffect( CompanionMonster.BuffEffectType.Attack );
		}
		if ( silverMonster != null ) {
			silverMonster.RemoveBuffEffect( CompanionMonster.BuffEffectType.Attack );
		}
	}

	/// <summary>
	/// Same as the attack version but uses the Defence entry, so attack and defence effects can be
	/// present at the same time.
	/// </summary>
	public void CreateBigDefenceEffect()
	{
		if ( myMonster != null ) {
			myMonster.AddBuffEffect( 16857, CompanionMonster.BuffEffectType.Defence );
		}
		if ( goldMonster != null ) {
			goldMonster.AddBuffEffect( 16857, CompanionMonster.BuffEffectType.Defence );
		}
		if ( silverMonster != null ) {
			silverMonster.AddBuffEffect( 16857, CompanionMonster.BuffEffectType.Defence );
		}
	}

	public void RemoveBigDefenceEffect()
	{
		if ( myMonster != null ) {
			myMonster.RemoveBuffEffect( CompanionMonster.BuffEffectType.Defence );
		}
		if ( goldMonster != null ) {
			goldMonster.RemoveBuffEffect( CompanionMonster.BuffEffectType.Defence );
		}
		if ( silverMonster != null ) {
			silverMonster.RemoveBuffEffect( CompanionMonster.BuffEffectType.Defence );
		}
	}

	protected override void Update()
	{
		base.Update();
		UpdateRepopCompanion ();
		// Set every frame after base.Update, so this target mode wins over any value set earlier
		// in the frame.
		controller.targetMode = ControllerBase.TargetMode.NearEnemyCheckCatch;
	}

	protected override BulletController ShootImpl(object[] args)
	{
		// args[6] must be an int: a negative value shoots normally, and any other value picks an
		// enemy spawn point whose pose the bullet takes.
		int index = (int)args[6];
		if ( index < 0 ) {
			return base.ShootImpl( args );
		} else {
			EnemySpawnPoint point = Singleton<StageManager>.I.GetEnemySpawnPoint( index );
			if ( point == null ) {
				// When the spawn point doesn't exist no bullet is created and the caller gets
				// null.
				return null;
			}
			BulletController bulletController = base.ShootImpl( args );

			// Overwrites the position and rotation the base shot gave the bullet with the spawn
			// point's.
			bulletController.transform.position = point.transform.position;
			bulletController.transform.rotation = point.transform.rotation;
			return bulletController;
		}
	}

	protected override void SetupShadow()
	{
		// Shadow anchors are searched only while the list is empty, so a repeated setup reuses the
		// first result.
		if ( shadows.Count == 0 ) {
			string[] find_object_names =
			{
				"Root",
			};
			SearchShadows( find_object_names, myTransform, ref shadows );
		}
		base.SetupShadow( 2.0f, false, false );
	}

	protected override void OnDestroy()
	{
		// Each slot's effects are destroyed before base.OnDestroy runs.
		if ( myMonster != null ) {
			myMonster.RemoveAllEffect();
		}
		if ( goldMonster != null ) {
			goldMonster.RemoveAllEffect();
		}
		if ( silverMonster != null ) {
			silverMonster.RemoveAllEffect();
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Speed saved by ChangeRotateSpeed; null means there is nothing to restore.
	/// </summary>
	private float? beforeRotateSpeed = null;
	public void ChangeRotateSpeed( float speed )
	{
		// Example: speed 5, then ChangeRotateSpeed(2), then ChangeRotateSpeed(1) saves 2, so
		// ResetRotateSpeed restores 2 rather than 5.
		beforeRotateSpeed = RotateSpeed;
		RotateSpeed = speed;
	}
	public void ResetRotateSpeed()
	{
		// Without a saved value nothing happens; after a restore the saved value is cleared, so a
		// second reset is also a no-op.
		if ( beforeRotateSpeed.HasValue ) {
			RotateSpeed = beforeRotateSpeed.Value;
			beforeRotateSpeed = null;
		}
	}
	private Coroutine moveCoroutine;
	/// <summary>
	/// args[0] must be an int spawn point number and args[1] a float duration. A running move is
	/// stopped first so two coroutines never drive the transform at once; if the point is missing,
	/// the boss stays where the stopped move left it.
	/// </summary>
	public void MoveSpawnPoint( object[] args )
	{
		int number = (int)args[ 0 ];
		float moveSecTime = (float)args[ 1 ];
		if ( moveCoroutine != null ) {
			StopCoroutine( moveCoroutine );
			moveCoroutine = null;
		}
		EnemySpawnPoint point = Singleton<StageManager>.I.GetEnemySpawnPoint( number );
		if ( point == null ) {
			return;
		}
		moveCoroutine = StartCoroutine( Move( this.transform, point.transform, moveSecTime ) );
	}

	/// <summary>
	/// Blends position and local Euler angles linearly as progress grows by DeltaTime3D /
	/// moveSecTime each frame. A zero or negative time jumps straight to the target. Example:
	/// moveSecTime 2 with 0.02 s frames adds 0.01 per frame, about 100 frames.
	/// </summary>
	private IEnumerator Move( Transform beginTrans, Transform targetTrans, float moveSecTime )
	{
		if ( moveSecTime <= 0.0f ) {
			transform.position = targetTrans.position;
			transform.rotation = targetTrans.rotation;
			yield break;
		}

		float progress = 0.0f;
		var wait = new WaitForEndOfFrame();
		// The start pose and the differences are captured once, so the blend aims at where the
		// target stood when the move began.
		Vector3 diffPos = targetTrans.position - beginTrans.position;
		Vector3 diffRotate = targetTrans.localEulerAngles - beginTrans.localEulerAngles;
		Vector3 beginPos = beginTrans.position;
		Vector3 beginRotate = beginTrans.localEulerAngles;
		while ( progress <= 1.0f ) {
			transform.position = beginPos + ( diffPos * progress );
			transform.localEulerAngles = beginRotate + ( diffRotate * progress );

			progress += Singleton<TimeManager>.I.DeltaTime3D / moveSecTime;
			yield return wait;
		}
		// progress usually passes 1 between frames, so the final pose is set exactly from the
		// target's current transform.
		transform.position = targetTrans.position;
		transform.rotation = targetTrans.rotation;
		yield break;
	}

	/// <summary>
	/// The boss's own wrapper, created in Start.
	/// </summary>
	private CompanionMonster myMonster;
	/// <summary>
	/// Filled by companions through SetGoldMonster and SetSilverMonster; emptied by the Remove
	/// methods or by UpdateRepopCompanion once the monster has gone.
	/// </summary>
	private CompanionMonster goldMonster;
	private CompanionMonster silverMonster;

	/// <summary>
	/// Pairs one monster with a fixed array of persistent buff effects indexed by BuffEffectType,
	/// and creates one-shot and buff effects on that monster's transforms; the methods that touch
	/// the monster return early once it is null.
	/// </summary>
	private class CompanionMonster
	{
		public CompanionMonster( Monster monster )
		{
			Monster = monster;
			// One entry per BuffEffectType before Num: Attack at 0 and Defence at 1 in a two-entry
			// array.
			effects = new EffectController[ (int)BuffEffectType.Num ];
		}

		public Monster Monster
		{
			get;
			private set;
		}

		public void AddBuffEffect(int effectId, BuffEffectType effectType)
		{
			int index = (int)effectType;
			// Only an empty entry is filled; CreateBuffEffect returns null when the monster is
			// gone, so the entry stays empty and a later call can try again.
			if ( effects[ index ] == null ) {
				effects[ index ] = CreateBuffEffect( effectId );
			}
		}

		public void RemoveBuffEffect(BuffEffectType effectType)
		{
			int index = (int)effectType;
			if ( effects[index] != null ) {
				Singleton<EffectManager>.I.Destroy( effects[ index ], true );
				effects[ index ] = null;
			}
		}

		public void RemoveAllEffect()
		{
			// Entries that are null or test false are skipped.
			for ( int index = 0; index < (int)BuffEffectType.Num; ++index ) {
				if ( effects[ index ] )	// 他作成したエフェクトかもしれないので安全のためisOwnerは見ない
				{
					Singleton<EffectManager>.I.Destroy( effects[ index ], true );
				}
			}
		}

		public bool HasBuffEffect(BuffEffectType effectType)
		{
			int index = (int)effectType;
			return effects[ index ] != null;
		}

		/// <summary>
		/// Finds every T component on the monster's transform and destroys the effect each one
		/// holds; returns early once the monster is gone.
		/// </summary>
		public void RemoveDefaultBuffEffect<T>() where T : CharacterStatus
		{
			if ( Monster == null ) {
				return;
			}
			CharacterStatus[] statusList = Monster.myTransform.GetComponents<T>();
			if ( statusList == null ) {
				return;
			}
			for ( int i = 0; i < statusList.Length; ++i ) {
				Singleton<EffectManager>.I.Destroy( statusList[ i ].effect, true );
			}
		}

		#region private

		private EffectController[] effects;

		/// <summary>
		/// Buff effects are parented to statusTransform with isDependRotation off, unlike one-shot
		/// effects, which are parented to myTransform.
		/// </summary>
		private EffectController CreateBuffEffect( int effectId )
		{
			if ( Monster == null ) {
				return null;
			}
			EffectController controller = Singleton<EffectManager>.I.Create( effectId, Monster.myTransform );
			controller.Parent = Monster.statusTransform;
			controller.isDependRotation = false;
			controller.LocalPosition = Vector3.zero;
			controller.LocalRotation = Quaternion.identity;
			return controller;
		}

		public EffectController CreateOneShotEffect( int effectId, float effectLifeTime )
		{
			if ( Monster == null ) {
				return null;
			}
			EffectController controller = Singleton<EffectManager>.I.Create( effectId, Monster.myTransform );
			controller.Parent = Monster.myTransform;
			controller.LocalPosition = Vector3.zero;
			controller.LocalRotation = Quaternion.identity;
			// A zero or negative lifetime leaves the effect's own lifetime unchanged.
			if ( effectLifeTime > 0.0f ) {
				controller.SetLifeTime( effectLifeTime );
			}
			return controller;
		}

		/// <summary>
		/// Num counts the entries and sizes the effects array, so new types go before it.
		/// </summary>
		public enum BuffEffectType
		{
			Attack,
			Defence,

			Num,
		}

		/// <summary>
		/// Returns true at the first CharacterStatus that is a T and false when there is none or
		/// the monster is gone.
		/// </summary>
		public bool HasStatus<T>()
		{
			if ( Monster == null ) {
				return false;
			}
			CharacterStatus[] statusList = Monster.GetComponents<CharacterStatus>();

			foreach ( var status in statusList ) {
				if ( status is T ) {
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
