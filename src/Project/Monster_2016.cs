/*
 * Runs a boss monster that takes damage through two sphere colliders added to its stomach and head
 * bones, and each collider's HitListener sends hits back to it. DamageProcess buffers hits, and
 * Update resolves them once every six frames; each resolved stomach hit raises a counter that
 * Update copies into the AI parameter StomachDamageCount. SetupKnockDown turns the stomach
 * collider off and RecoverStandUp turns it back on, and while the KnockDown state is current the
 * head is the weak point. Update sets the AI parameter IsValidSpawn to true only while no enemy
 * from the up to three linked stage entries found in Start is alive, and PopEnemy spawns copies of
 * those entries around the boss. The methods that take object[] unpack positional arguments for
 * area, catch and stomp attacks, which share the howlingArea field and the stomach collider's
 * enabled flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Monster_2016 : BossMonster
{
	/// <summary>
	/// Values start at 45, so KnockDown is 45, GetAngry is 46 and Max is 47. GetWeakPointTransform
	/// compares KnockDown against the current state's GetID().
	/// </summary>
	public enum StateID
	{
		KnockDown = 45,
		GetAngry,

		Max
	}

	/// <summary>
	/// OnDamageReaction counts stomach hits here outside knockdown, and SetupKnockDown and
	/// RecoverStandUp reset it to zero. Once the StomachDamageCount AI parameter is found, Update
	/// copies this value into it every frame.
	/// </summary>
	private int stmachDamageCount;
	private Transform weakTransformBody;
	private Transform weakTransformHead;
	private SphereCollider weakCollisionBody;
	private SphereCollider weakCollisionHead;
	/// <summary>
	/// True from SetupKnockDown until RecoverStandUp. While it is set, OnDamageReaction forwards
	/// damage to the knockdown state instead of counting stomach hits.
	/// </summary>
	private bool isKnockDown;

	/// <summary>
	/// Holds the single fan area made by CreateAreaFan and used by Howling. CreateAreaFan,
	/// SetupKnockDown, OnActionEnd and the lookup block in Update each remove it and set it to
	/// null.
	/// </summary>
	private AngleArea howlingArea;

	/// <summary>
	/// Stage entries in the same group whose val1 is this boss's val1 plus 1, 2 or 3 and whose
	/// appear is 6. An entry stays null when nothing matches, and UpdateMonster and PopEnemy skip
	/// null entries.
	/// </summary>
	private InGameManager.Enemy popMonsterData1;
	private InGameManager.Enemy popMonsterData2;
	private InGameManager.Enemy popMonsterData3;

	/// <summary>
	/// These stay null until the AI runtime controller exists and returns these names. Update
	/// retries the lookup every frame while stomachDamageCountParam is null.
	/// </summary>
	private AISystem.IntParameter stomachDamageCountParam;
	private AISystem.BoolParameter isValidSpawnParam;

	protected override void Awake()
	{
		base.Awake();

		RotateSpeed = 0.5f;

		// SearchTransform must find both bones here. Each added collider has a radius of 0.25, and
		// the stomach collider is also shifted -0.2 on its local z axis.
		weakTransformBody = SearchTransform("WeakPoint_Stomach");
		weakCollisionBody = weakTransformBody.gameObject.AddComponent<SphereCollider>();
		weakCollisionBody.radius = 0.25f;
		weakCollisionBody.center = new Vector3( 0, 0, -0.2f );

		// SetSendCharacter(this) links the collider's hits to this monster. CreateDamageData and
		// Update then tell the two parts apart by the hit object's name.
		HitListener hitBody = weakTransformBody.gameObject.AddComponent<HitListener>();
		hitBody.SetSendCharacter( this );

		weakTransformHead = SearchTransform("WeakPoint_Head");
		weakCollisionHead = weakTransformHead.gameObject.AddComponent<SphereCollider>();
		weakCollisionHead.radius = 0.25f;

		HitListener head = weakTransformHead.gameObject.AddComponent<HitListener>();
		head.SetSendCharacter( this );

		isLookDamage = false;
	}

	protected override void Start()
	{
		base.Start();

		// The lookup runs only when the current stage id is in the stage table. Otherwise all
		// three pop entries stay null, and PopEnemy returns at once.
		if( Singleton<InGameManager>.I.stages.ContainsKey( Singleton<InGameManager>.I.currentStageId ) )
		{
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[ Singleton<InGameManager>.I.currentStageId ];
			if( null != stage )
			{
				popMonsterData1 = stage.enemies.Find( ( InGameManager.Enemy o ) =>
				{
					return o.data.group == stageEnemyData.data.group && o.data.val1 == ( stageEnemyData.data.val1 + 1 ) && o.data.appear == 6;
				} );

				popMonsterData2 = stage.enemies.Find( ( InGameManager.Enemy o ) =>
				{
					return o.data.group == stageEnemyData.data.group && o.data.val1 == ( stageEnemyData.data.val1 + 2 ) && o.data.appear == 6;
				} );

				popMonsterData3 = stage.enemies.Find( ( InGameManager.Enemy o ) =>
				{
					return o.data.group == stageEnemyData.data.group && o.data.val1 == ( stageEnemyData.data.val1 + 3 ) && o.data.appear == 6;
				} );
			}
		}

		if( null != controller as EnemyAIController )
		{
			EnemyAIController aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController )
			{
				// Pushes the starting count and forces IsValidSpawn to false. If the runtime
				// controller is not ready yet, Update repeats this lookup later.
				stomachDamageCountParam = aiController.aiRuntimeController.controller.GetParameter("StomachDamageCount") as AISystem.IntParameter;
				if( null != stomachDamageCountParam )
				{
					stomachDamageCountParam.Value = stmachDamageCount;
				}

				isValidSpawnParam = aiController.aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
				if( null != isValidSpawnParam )
				{
					isValidSpawnParam.Value = false;
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// Hits collected since the last batch are resolved once every six Update calls: the
		// counter climbs to 6, passes the check and resets to 0.
		damageProcessCount ++;
		if( 5 < damageProcessCount )
		{
			damageProcessCount = 0;
			if( 0 < damageInfos.Count )
			{
				DamageInfo hitInfo = null;
				// The first buffered hit on either weak-point bone wins, with no preference
				// between head and stomach. For example, hits on another part, then the stomach,
				// then the head resolve as the stomach hit.
				foreach( DamageInfo info in damageInfos )
				{
					if( "WeakPoint_Head" == info.hitObj.name )
					{
						hitInfo = info;
						break;
					}
					else if( "WeakPoint_Stomach" == info.hitObj.name )
					{
						hitInfo = info;
						break;
					}
				}
				// If the batch holds no weak-point hit, the earliest recorded hit is used.
				if( null == hitInfo )
				{
					hitInfo = damageInfos[ 0 ];
				}
				base.DamageProcess( hitInfo.hitObj, hitInfo.attacker, hitInfo.hit, hitInfo.status, hitInfo.damage );
				// Every other hit in the batch is dropped, so at most one hit reaches
				// base.DamageProcess per six frames.
				damageInfos.Clear();
			}
		}

		// Lazy lookup for the case where Start ran before the AI runtime controller existed.
		if( null == stomachDamageCountParam )
		{
			if( null != controller as EnemyAIController )
			{
				EnemyAIController aiController = controller as EnemyAIController;
				if( null != aiController && null != aiController.aiRuntimeController )
				{
					stomachDamageCountParam = aiController.aiRuntimeController.controller.GetParameter("StomachDamageCount") as AISystem.IntParameter;
					if( null != stomachDamageCountParam )
					{
						stomachDamageCountParam.Value = stmachDamageCount;
					}

					isValidSpawnParam = aiController.aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
					if( null != isValidSpawnParam )
					{
						isValidSpawnParam.Value = false;
					}

					// Together with the lookup, this returns the monster to a neutral state: it
					// releases caught characters, stops forced movement and the stomach effect,
					// erases the howling area, turns hits and rendering on, and idles. The block
					// runs again on every frame for as long as the StomachDamageCount lookup still
					// returns null.
					ReleaseAllCatchCharacter( false );
					StopForceMoveWithPlayer();
					StopEffect( Monster.Effect.StomachDamage );
					if( null != howlingArea )
					{
						EraseAngleArea( howlingArea, 0.0f );
						howlingArea = null;
					}
					SetHitMode( true );
					SetShowRender( true );
					Idle( false );
				}
			}
		}
		else
		{
			// Keeps the AI parameter in step with the stomach hits counted in OnDamageReaction and
			// the resets done around knockdown.
			stomachDamageCountParam.Value = stmachDamageCount;
		}

		UpdateMonster();
	}

	/// <summary>
	/// Sets IsValidSpawn every frame from the enemies alive in this monster's group. Any living
	/// enemy whose val1 matches one of the three pop entries makes it false. It is true only when
	/// none match or all entries are null, and nothing happens until the parameter has been found.
	/// </summary>
	protected void UpdateMonster()
	{
		if( null == isValidSpawnParam )
		{
			return;
		}

		List<Character> list = Singleton<CharacterManager>.I.GetEnemiesFromGroup( GroupID );
		Character target = popMonsterData1 != null ? list.Find( ( Character o ) => { return o.stageEnemyData.data.val1 == popMonsterData1.data.val1; } ) : null;
		if( null != target )
		{
			isValidSpawnParam.Value = false;
			return;
		}

		target = popMonsterData2 != null ? list.Find( ( Character o ) => { return o.stageEnemyData.data.val1 == popMonsterData2.data.val1; } ) : null;
		if( null != target )
		{
			isValidSpawnParam.Value = false;
			return;
		}

		target = popMonsterData3 != null ? list.Find( ( Character o ) => { return o.stageEnemyData.data.val1 == popMonsterData3.data.val1; } ) : null;
		if( null != target )
		{
			isValidSpawnParam.Value = false;
			return;
		}

		isValidSpawnParam.Value = true;
	}

	/// <summary>
	/// While the KnockDown state is current the head is returned, since SetupKnockDown disables the
	/// stomach collider. Otherwise the stomach is returned, including when there is no state
	/// context or no current state.
	/// </summary>
	public override Transform GetWeakPointTransform( StageObject attacker )
	{
		if( null != StateContext && null != StateContext.CurrentState &&
			(int)Monster_2016.StateID.KnockDown == StateContext.CurrentState.GetID() )
		{
			return weakTransformHead;
		}
		else
		{
			return weakTransformBody;
		}
	}

	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}

	/// <summary>
	/// Stopping first leaves no clip playing, so the first queued clip starts at once and the
	/// second follows it.
	/// </summary>
	public void PlayMotionKnockDown()
	{
		Animation anim = GetAnimation();
		if( null != anim )
		{
			anim.Stop();
			anim.CrossFadeQueued( "anm_12016203" );
			anim.CrossFadeQueued( "anm_12016204" );
		}
	}

	public void PlayMotionKnockDownRecovery()
	{
		Animation anim = GetAnimation();
		if( null != anim )
		{
			anim.CrossFade( "anm_12016205" );
		}
	}

	public void PlayMotionKnockDownDamageReaction()
	{
		Animation anim = GetAnimation();
		if( null != anim )
		{
			anim.CrossFade( "anm_12016206" );
		}
	}

	/// <summary>
	/// Keeps the stun status computed by the base class, then stops all clips and cross-fades to a
	/// fixed stun clip.
	/// </summary>
	public override CharacterStatusStun Stun(AttackTable.HitData hit, StageObject attacker)
	{
		CharacterStatusStun info = base.Stun(hit, attacker);

		Animation anim = GetAnimation();
		if( null != anim )
		{
			anim.Stop();
			anim.CrossFade( "anm_12016003" );
		}

		return info;
	}

	protected override bool CanKnockBack()
	{
		return false;
	}

	/// <summary>
	/// Runs after the base reaction and ignores damage once the monster is dead. During knockdown,
	/// damage goes to the reaction of StoneGolemStateKnockDown if that is the current state.
	/// Otherwise only hits whose HitObjName, set in CreateDamageData, is the stomach bone raise the
	/// counter.
	/// </summary>
	protected override void OnDamageReaction( DamageData damage )
	{
		base.OnDamageReaction( damage );

		if( IsDead() )
		{
			return;
		}

		if( isKnockDown )
		{
			StoneGolemStateKnockDown state = StateContext.CurrentState as StoneGolemStateKnockDown;
			if( null != state )
			{
				state.OnDamageReaction();
			}
		}
		else if( damage.HitObjName == "WeakPoint_Stomach" )
		{
			stmachDamageCount ++;
		}
	}

	/// <summary>
	/// Snapshot of one DamageProcess call, kept until the next batch in Update.
	/// </summary>
	protected class DamageInfo
	{
		public GameObject hitObj;
		public StageObject attacker;
		public AttackTable.HitData hit;
		public StatusData status;
		public DamageData damage;
		public DamageInfo(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}

	protected List<DamageInfo> damageInfos = new List<DamageInfo>();
	protected int damageProcessCount;
	/// <summary>
	/// Records the hit instead of applying it. Update later passes a single hit from the batch to
	/// base.DamageProcess.
	/// </summary>
	protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		damageInfos.Add( new DamageInfo(
			hitObj, attacker, hit, status, damage ) );
	}

	/// <summary>
	/// Chooses a defence by body part: the stomach uses the MonsterTable entry at monsterId + 9000
	/// and the head the entry at monsterId + 9001. A monsterId of 100 looks up 9100 or 9101, and
	/// any other hit object looks up key 0.
	/// </summary>
	protected override DamageData CreateDamageData( GameObject hitObj, AttackCollision ac, bool isBackAttack )
	{
		// 切り替え部位コアが分からないのでそのまま耐性を流用する
		int index = 0;
		if( "WeakPoint_Stomach" == hitObj.name )
		{
			index = monsterData.monsterId + 9000;
		}
		else if( "WeakPoint_Head" == hitObj.name )
		{
			index = monsterData.monsterId + 9001;
		}
		// Without a table entry, or with a null one, the monster's own defence is used unchanged.
		StageObject.Defence defence = this.defence;
		if( MonsterTable.Datas.ContainsKey( index ) )
		{
			MonsterTable.Data table = MonsterTable.Datas[ index ];
			if( null != table )
			{
				// Builds a fresh Defence and leaves this.defence untouched. The defencer, the
				// defence value and the fire, water and thunder invalid flags come from the
				// monster, every block value comes from the table entry, and critical hits are
				// turned off.
				defence = new StageObject.Defence();
				defence.defencer = this.defence.defencer;
				defence.IsInvalidCritical = true;
				defence.DefenseValue = this.defence.DefenseValue;

				defence.WeaponAttributeBlock.SlashBlock = table.slashBlock;
				defence.WeaponAttributeBlock.BeatBlock = table.beatBlock;
				defence.WeaponAttributeBlock.StabBlock = table.stabBlock;
				defence.WeaponAttributeBlock.MagicBlock = table.magicBlock;
				defence.WeaponAttributeBlock.MonsterBlock = table.monsterBlock;

				defence.AttributeBlock.FireBlock = table.fireBlock;
				defence.AttributeBlock.WaterBlock = table.waterBlock;
				defence.AttributeBlock.ThunderBlock = table.thunderBlock;
				defence.AttributeBlock.DarkBlock = table.darkBlock;
				defence.AttributeBlock.LightBlock = table.lightBlock;

				defence.ElementInvalid.IsFireInvalid = this.defence.ElementInvalid.IsFireInvalid;
				defence.ElementInvalid.IsWaterInvalid = this.defence.ElementInvalid.IsWaterInvalid;
				defence.ElementInvalid.IsThunderInvalid = this.defence.ElementInvalid.IsThunderInvalid;

				defence.StatusAilmentsBlock.Copy( table );

				defence.StatusDebuffBlock.atkDown = table.atkDown;
				defence.StatusDebuffBlock.defDown = table.defDown;
				defence.StatusDebuffBlock.allElementDown = table.elementDown;
				defence.StatusDebuffBlock.sprDown = table.sprDown;
				defence.StatusDebuffBlock.allStatusDown = table.statusDown;
				defence.StatusDebuffBlock.paramDown = table.paramDown;
				defence.StatusDebuffBlock.weakBlockDown = table.weakDown;
			}
		}
		DamageData damage = ac.CreateDamageData( defence, isBackAttack );
		// OnDamageReaction reads this name to decide whether the hit counts as a stomach hit.
		damage.HitObjName = hitObj.name;
		return damage;
	}

	/// <summary>
	/// Always places the damage effect at GetCenterPosition(), and passes the negation of
	/// IsRollOver.
	/// </summary>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, !damage.IsRollOver, PopDamageEffectInfo());
	}

	private void KnockDown()
	{
		StateContext.SetState( new StoneGolemStateKnockDown( this ), true );
	}

	/// <summary>
	/// Enters knockdown. The stomach collider is disabled so only the head can be hit, the counter
	/// resets, forced movement and both effects stop, and any howling area is destroyed.
	/// </summary>
	public void SetupKnockDown()
	{
		weakCollisionBody.enabled = false;
		stmachDamageCount = 0;
		StopForceMoveWithPlayer();
		StopEffect( Monster.Effect.StomachDamage );
		StopEffect( Monster.Effect.PreKnockDown );
		if( null != howlingArea )
		{
			Destroy( howlingArea.gameObject );
			howlingArea = null;
		}
		isKnockDown = true;
	}

	/// <summary>
	/// Undoes the collider and flag changes made by SetupKnockDown and restarts the stomach count
	/// at zero.
	/// </summary>
	public void RecoverStandUp()
	{
		weakCollisionBody.enabled = true;
		stmachDamageCount = 0;
		isKnockDown = false;
	}

	public override float GetMoveToActionRotationSpeed()
	{
		return 1.0f;
	}

	private void Shake()
	{
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake( new Vector3( 0, 0.1f, 0 ), 0.5f );
	}

	/// <summary>
	/// Needs a target. It drops five bullets from height 8 to the ground, landing in sequence
	/// around the target's weak point.
	/// </summary>
	private void Falling()
	{
		if( null == TargetObject )
		{
			return;
		}

		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake( new Vector3( 0, 0.1f, 0 ), 3f );

		float Height = 8.0f;

		// The int overload of Random.Range excludes its upper bound, so exactly one of the
		// bullets, index 0 to 4, is aimed straight above the target.
		int attackPosIndex = Random.Range( 0, 5 );

		for( int i = 0; i < 5; i++ )
		{
			GameObject objBullet = (GameObject)Object.Instantiate( Resources.Load( "Weapon/Prefabs/Bullet/wep_blt_00000003" ) );
			objBullet.transform.parent = Singleton<StageManager>.I.fieldRoot.transform;

			AttackCollision collisionBullet = objBullet.AddComponent<AttackCollision>();
			BoxCollider col = (BoxCollider)objBullet.GetComponent( typeof( BoxCollider ) );
			// The first argument grows by 0.25 per bullet, from 2.5 for the first to 3.5 for the
			// fifth, in step with the launch delay.
			collisionBullet.SetCollisionData( 2.5f + i * 0.25f, col.center, col.size, 100, Hit );
			collisionBullet.SetupAttacker( this );

			Vector3 hitPosScatter = TargetObject.GetWeakPointTransform( null ).position;
			hitPosScatter.y = Height;

			// The other bullets are scattered 2 to 4 units away from that point, at a random
			// angle.
			if( i == attackPosIndex )
			{
				objBullet.transform.position = hitPosScatter;
			}
			else
			{
				objBullet.transform.localPosition = hitPosScatter
					+ Quaternion.Euler( 0f, Random.Range( 0, 360f ), 0f )
					* ( new Vector3( 0.0f, 0.000f, 1.0f ) * Random.Range( 2f, 4f ) );
			}
			objBullet.transform.localRotation = Quaternion.Euler( 0f, Random.Range( 0, 360f ), 0f );
			objBullet.transform.localScale = new Vector3( 4, 4, 4 );

			// Each bullet falls to y 0 over 2 seconds, with starts staggered 0.25 seconds apart,
			// so the fifth begins 1 second after the first.
			iTween.MoveTo( objBullet, iTween.Hash(
				"y", 0f,
				"time", 2f,
				"delay", 0.25f * i,
				"easetype", iTween.EaseType.easeInQuart,
				"oncomplete", "" ) );
		}
	}

	private void Attracted( bool isValid )
	{
		if( isValid )
		{
			StartForceMoveWithPlayer( -5f, 0.0f );
		}
		else
		{
			StopForceMoveWithPlayer();
		}
	}

	/// <summary>
	/// Hurts every character inside the current howling area through an AttackCollision added to
	/// the area's object, then shakes the camera. Forced movement stops whether or not an area
	/// exists.
	/// </summary>
	private void Howling( int attackID )
	{
		if( howlingArea != null )
		{
			List<Character> inAreaCharacters = howlingArea.GetCharactersInside (howlingArea.FilterOwner);

			AttackCollision atk = howlingArea.gameObject.AddComponent<AttackCollision> ();
			atk.SetupAttacker (this);
			atk.attack.IsFlying = true;
			atk.SetCollisionData (1f, AttackValue, Hit);

			if (currentAttack != null) {
				// attackID indexes the current attack's hit data. Without a current attack, the
				// collision keeps the hit given to SetCollisionData.
				atk.hit = currentAttack.hitDatas[attackID];
			}

			foreach (Character c in inAreaCharacters) {
				c.BeHurt (c.GetWeakPointTransform(this).gameObject, atk);
			}

			Singleton< CameraManager >.I.root3D.GetComponent<FieldCamera>().Shake(
            new Vector3( 0, 0.1f, 0 ), 1.5f );
		}

		StopForceMoveWithPlayer();
	}

	public override Transform GetTargetCursorTransform()
	{
		return GetWeakPointTransform( null );
	}

	/// <summary>
	/// args[0] is a boolean, and args[1] and args[2] must be boxed floats, because unboxing any
	/// other numeric type throws. Any existing area is destroyed first, so at most one area exists
	/// at a time.
	/// </summary>
	void CreateAreaFan(object[] args)
	{
		bool isCreate = (bool)args[ 0 ];
		if( isCreate )
		{
			if( null != howlingArea )
			{
				Destroy( howlingArea.gameObject );
				howlingArea = null;
			}
			howlingArea = CreateAngleArea( (float)args[ 1 ], (float)args[ 2 ],
				0f, Color.red );
		}
		else
		{
			if( null != howlingArea )
			{
				Destroy( howlingArea.gameObject );
				howlingArea = null;
			}
		}
	}

	/// <summary>
	/// The arguments are a bone name and a boxed float range. The stomach collider is disabled
	/// while characters are held, and Stump turns it back on.
	/// </summary>
	void CatchChara(object[] args)
	{
		string boneName = (string)args[ 0 ];
		float range = (float)args[ 1 ];

		weakCollisionBody.enabled = false;
		ReleaseAllCatchCharacter( false );
		Transform catchTransform = SearchTransform( boneName );
		if( null == catchTransform )
		{
			return;
		}
		SetCatchTransform( catchTransform );
		// The catch centre lies halfway between the monster's root and the bone. With a range of
		// 2, a character is caught when its squared distance from the centre is under 4.
		Vector3 centerPosition = ( myTransform.position + catchTransform.position ) * 0.5f;
		List<Character> characters = Singleton< CharacterManager >.I.SearchValidFriends();
		foreach( Character chara in characters )
		{
			// Skips friends that are neither original nor standalone.
			if( !chara.IsOriginal &&
				!chara.IsStandalone )
			{
				continue;
			}
			else if( ( chara.GetCenterPosition() - centerPosition ).sqrMagnitude < range * range )
			{
				CatchCharacter( chara );
			}
		}
	}

	void ReleaseChara()
	{
		ReleaseAllCatchCharacter( true );
	}

	/// <summary>
	/// The arguments are a boxed int power, a bone name and a boxed float range. Every caught
	/// character is hit, plus any uncaught character within range of the root-to-bone midpoint. If
	/// the bone is missing nobody is hit, but the release and the collider reset still happen.
	/// </summary>
	void Stump(object[] args)
	{
		int power = (int)args[ 0 ];
		string boneName = (string)args[ 1 ];
		float range = (float)args[ 2 ];
		Transform catchTransform = SearchTransform( boneName );
		List<Character> characters = new List<Character>();
		if( null != catchTransform )
		{
			Vector3 centerPosition = ( myTransform.position + catchTransform.position ) * 0.5f;
			Character[] catchCharas = GetCatchCharacters();
			List<Character> allCharas = Singleton< CharacterManager >.I.SearchValidFriends();
			foreach( Character chara in allCharas )
			{
				if( !chara.IsOriginal &&
					!chara.IsStandalone )
				{
					continue;
				}
				else if( catchCharas.Contains( chara ) )
				{
					characters.Add( chara );
				}
				else if( ( chara.GetCenterPosition() - centerPosition ).sqrMagnitude < range * range )
				{
					characters.Add( chara );
				}
			}
		}
		// A box collision on the monster with zero centre and unit size, built from the current
		// attack with the given power.
		AttackCollision attack = AttackCollision.CreateAttackBoxCollision(
			this,
			gameObject,
			currentAttack,
			power,
			Vector3.zero,
			Vector3.one,
			"",
			0.1f );
		foreach( Character chara in characters )
		{
			chara.BeHurt( chara.GetWeakPointTransform(this).gameObject, attack );
		}
		// Releases with true after the damage, unlike the release with false at the start of
		// CatchChara.
		ReleaseChara();
		weakCollisionBody.enabled = true;
	}

	/// <summary>
	/// The target's position is captured here, so the rock rises where the target stood at this
	/// call, not where it is after the waits. The arguments are two boxed floats.
	/// </summary>
	public void CreatePile(object[] args)
	{
		if( TargetObject == null ) {
			return;
		}

		float startWait = (float)args[ 0 ];
		float endWait = (float)args[ 1 ];

		StartCoroutine( ProcessPilie (TargetObject.myTransform.position, startWait,  endWait ) );
	}

	/// <summary>
	/// After startWait seconds, plays a sound and places a RisingRock at pos from placement 30013.
	/// The rock is owned by this monster, waits endWait and uses the first hit of attack entry
	/// 12016005.
	/// </summary>
	private System.Collections.IEnumerator ProcessPilie(Vector3 pos, float startWait, float endWait)
	{
		yield return new WaitForSeconds( startWait );

		Singleton< SoundManager >.I.PlaySplitSE( SoundManager.DirectActionSe.se_as_12001101_2 );

		RisingRock rockObject = (RisingRock)Singleton< StageManager >.I.PopPlacementObject( 30013, pos, Quaternion.identity, Vector3.one, -1, -1, true );
		rockObject.Owner = this;
		rockObject.Wait = endWait;
		rockObject.HitData = AttackTable.Datas[ 12016005 ].hitDatas[ 0 ];
	}

	/// <summary>
	/// Replaces the base anger with a GetAngry state, set up with the duration and an action name.
	/// </summary>
	protected override void Angry(float time)
	{
		StoneGolemStateGetAngry state = new StoneGolemStateGetAngry( this );
		state.Setup( time, "act_12016011" );
		StateContext.SetState( state, true );
	}

	/// <summary>
	/// Gives other code access to the base Angry, which the override hides.
	/// </summary>
	public void BaseAngry(float time)
	{
		base.Angry(time);
	}

	/// <summary>
	/// Spawns copies of the linked entries around the boss. In a synchronized coop game only the
	/// room owner does this, and the method returns early when there are no entries, no enemy data
	/// or no spawn point.
	/// </summary>
	private void PopEnemy()
	{
		if( null == popMonsterData1 &&
			null == popMonsterData2 &&
			null == popMonsterData3 )
		{
			return;
		}

		bool isCoop = CoopManager.IsSynchronize;
		bool isOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if( isCoop && !isOwner )
		{
			return;
		}

		QuestGenerateModel.Stage.Enemy enemy = ( baseData as InGameManager.Enemy ).data;
		if( null == enemy )
		{
			return;
		}
		EnemySpawnPoint sp = Singleton< StageManager >.I.GetEnemySpawnPoint( enemy.spawnId );
		if( null == sp )
		{
			return;
		}

		// Groups copies by spawnId. Each entry adds val2 copies, each marked with isItemDroped, so
		// an entry with a val2 of 3 adds three.
		Dictionary< int, List< InGameManager.Enemy > > enemiesBySpawnId = new Dictionary<int, List<InGameManager.Enemy>>();
		if( null != popMonsterData1 &&
			0 < popMonsterData1.data.val2 )
		{
			if( !enemiesBySpawnId.ContainsKey( popMonsterData1.data.spawnId ) )
			{
				enemiesBySpawnId.Add( popMonsterData1.data.spawnId, new List<InGameManager.Enemy>() );
			}
			for( int i = 0; i < popMonsterData1.data.val2; ++i )
			{
				InGameManager.Enemy copyData = new InGameManager.Enemy(
					popMonsterData1.param, popMonsterData1.data );
				copyData.isItemDroped = true;
				enemiesBySpawnId[ copyData.data.spawnId ].Add( copyData );
			}
		}
		if( null != popMonsterData2 &&
			0 < popMonsterData2.data.val2 )
		{
			if( !enemiesBySpawnId.ContainsKey( popMonsterData2.data.spawnId ) )
			{
				enemiesBySpawnId.Add( popMonsterData2.data.spawnId, new List<InGameManager.Enemy>() );
			}
			for( int i = 0; i < popMonsterData2.data.val2; ++i )
			{
				InGameManager.Enemy copyData = new InGameManager.Enemy(
					popMonsterData2.param, popMonsterData2.data );
				copyData.isItemDroped = true;
				enemiesBySpawnId[ copyData.data.spawnId ].Add( copyData );
			}
		}
		if( null != popMonsterData3 &&
			0 < popMonsterData3.data.val2 )
		{
			if( !enemiesBySpawnId.ContainsKey( popMonsterData3.data.spawnId ) )
			{
				enemiesBySpawnId.Add( popMonsterData3.data.spawnId, new List<InGameManager.Enemy>() );
			}
			for( int i = 0; i < popMonsterData3.data.val2; ++i )
			{
				InGameManager.Enemy copyData = new InGameManager.Enemy(
					popMonsterData3.param, popMonsterData3.data );
				copyData.isItemDroped = true;
				enemiesBySpawnId[ copyData.data.spawnId ].Add( copyData );
			}
		}

		foreach( var data in enemiesBySpawnId )
		{
			int[] indices = Singleton< StageManager >.I.SpawnEnemies( data, false, false );
			if( null == indices )
			{
				continue;
			}
			foreach( var d in indices.Select( ( v, i ) => new { v = v, i = i } ) )
			{
				Monster monster = Singleton< StageManager >.I.GetStageObject( d.v ) as Monster;
				if( null == monster )
				{
					continue;
				}
				// The angle step is 360 divided by the spawned count, so four monsters stand at 0,
				// 90, 180 and 270 degrees from the boss's facing. Their distance from the boss is
				// twice the controller radius times the scale.
				float deg = 360f / indices.Count();
				// 一定間隔で全方を囲んでスポーン.
				Vector3 pos = myTransform.position + myTransform.rotation
					* Quaternion.Euler( 0f, deg * d.i, 0f ) * Vector3.forward
					* ( characterController.radius * 2.0f * stageEnemyData.param.scale );
				monster.myTransform.position = pos;
				monster.myTransform.rotation = myTransform.rotation;
				// Sends each spawned monster's new position and facing to the other players.
				if( isCoop )
				{
					Coop_Model_Position model = new Coop_Model_Position();
					model.position = monster.myTransform.position;
					model.direction = monster.myTransform.rotation.eulerAngles.y;
					model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( monster );
					Singleton< CoopManager >.I.SendInGameEventPacketBroadcast( model );
				}
			}
		}
	}

	/// <summary>
	/// Caught characters are scaled to zero while they are held.
	/// </summary>
	protected override void OnCatchCharacter( Character target )
	{
		base.OnCatchCharacter( target );
		target.myTransform.localScale = Vector3.zero;
	}

	/// <summary>
	/// At the end of any action, this clears the stomach effect and the howling area.
	/// </summary>
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );
		StopEffect( Monster.Effect.StomachDamage );
		if( null != howlingArea )
		{
			EraseAngleArea( howlingArea, 0.0f );
			howlingArea = null;
		}
	}
}
