/*
 * A stationary slime that holds one character until it breaks free by tapping. A target comes from
 * OnPopedEnemyAtPosition or SetTargetObjectImpl, which snaps the slime onto it, and UpdateCatch
 * catches it once. Each frame Update zeroes HP if the parent is dead. Otherwise the slime dies
 * when the held character's HP reaches 0, when the tap count reaches the barrier-life threshold,
 * or when the 60 second lifetime after its action runs out. LateUpdate records the position that
 * ResetDeathStartPosition restores.
 */
using UnityEngine;

/// <summary>
/// 粘液 Tap対応版
/// </summary>
public class Monster_0065 : LowMonster
{
	const string RELEASE_ALL_LAST = "Release_All_IsLast";

	private enum AiType
	{
		DependOwner = 0,
	}

	private bool isAppealActionEnd = false;
	Monster parentMonster = null;
	/// <summary>
	/// Replaced in Start by GetMonsterBarrierLife; a value of 0 or less turns the tap escape off.
	/// </summary>
	private int catchReleaseTap = 30;
	/// <summary>
	/// The highest tap count seen, reset when a catch starts, so the tap effect plays only when the
	/// count rises.
	/// </summary>
	private int tapCount;

	private Vector3? keepPosition = null;

	private Character catchTarget = null;
	/// <summary>
	/// Limits the catch to one attempt, even when it failed because the hold was full.
	/// </summary>
	private bool isCatched = false;

	private float lifeTime = 60f;

	public override bool IsAttractEnabled
	{
		get
		{
			return ( false );
		}
	}

	protected override void Awake()
	{
		base.Awake();
		CreateTelepoCollision();
		catcherTransform = SearchTransform( "Player_pos", false );
	}

	protected override void Start()
	{
		base.Start();

		RotateSpeed = 0f;

		catchReleaseTap = GetMonsterBarrierLife();

		SetParameter<bool>( RELEASE_ALL_LAST, true );
	}

	/// <summary>
	/// 押されるか
	/// </summary>
	public override bool IsEnablePush()
	{
		return ( false );
	}

	protected override bool IsKnockBackMove()
	{
		return false;
	}

	public override float GetWalkSpeed()
	{
		return ( 0.0f );
	}

	public override float GetRunSpeed()
	{
		return ( 0.0f );
	}

	/// <summary>
	/// 親のモンスタをセットする
	/// </summary>
	public override bool SetParentMonster( Monster parent, Transform parentTransform )
	{
		base.SetParentMonster( parent, parentTransform );
		parentMonster = parent;
		return ( true );
	}

	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );
		isAppealActionEnd = true;
	}

	protected override void OnActionEndRelease( ActionSkillTable.Data skill )
	{
	}

	protected override void ReleaseAllCatchCharacter( bool isLast = false )
	{
		// The isLast argument is ignored. The value stored under RELEASE_ALL_LAST, set true in
		// Start, is passed instead, and the catcher transform is looked up again.
		base.ReleaseAllCatchCharacter( GetParameter<bool>( RELEASE_ALL_LAST ) );

		catcherTransform = SearchTransform( "Player_pos", false );
	}

	protected override void Update()
	{
		base.Update();

		// Checked first; returning here skips the catch, tap and lifetime updates for the frame.
		if( parentMonster != null && parentMonster.IsDead() ) {
			Hp = 0;
			return;
		}

		UpdateCatch();
		UpdateTap();
		UpdateLifeTime();
	}

	protected override void LateUpdate()
	{
		// Recorded before base LateUpdate, so it holds the last position for restoring on death.
		keepPosition = myTransform.position;
		base.LateUpdate();
	}

	/// <summary>
	/// 拘束中のパラメータを取得する
	/// </summary>
	private CatchParam GetCatchParam()
	{
		//１引数用処理
		if( catchParams.Count <= 0 ) {
			return ( null );
		}
		var param = catchParams[0];
		if( param == null || param.Characters.Count == 0 ) {
			return ( null );
		}
		return ( param );
	}

	/// <summary>
	/// 拘束の管理を行う
	/// </summary>
	private void UpdateCatch()
	{
		if( Hp <= 0 ) {
			return;
		}
		if( catchParams.Count <= 0 ) {
			return;
		}
		var catchParam = catchParams[0];
		if( catchParam == null ) {
			return;
		}
		if( catchTarget != null && isCatched == false ) {
			// Catches only while the hold is below CountMax.
			if( catchParam.Characters.Count < catchParam.CountMax ) {
				catchParam.Catch( catchTarget );
			}
			isCatched = true;
		}
		if( catchParam.Characters.Count > 0 ) {
			var character = catchParam.Characters[0];
			if( character != null && character.Hp <= 0 ) {
				Hp = 0;
			}
		}
	}

	private void UpdateTap()
	{
		//脱出回数制御が入ってない場合使われていないので抜ける
		if( catchReleaseTap <= 0 ) {
			return;
		}
		var catchParam = GetCatchParam();
		if( catchParam == null ) {
			return;
		}

		//粘液は個人のみしか捕まえないので糸以外はどうでもいい　ｻｯｻﾄﾔﾘﾏｽ
		var player = catchParam.Characters[0] as Player;
		if( player == null ) {
			return;
		}

		// Taps are counted only on the held player's owning or standalone instance.
		if( player.IsOriginal == false && player.IsStandalone == false ) {
			return;
		}

		var state = player.StateContext.CurrentState as CharacterStatePredation;
		if( state == null ) {
			return;
		}
		// Example: with a threshold of 30, a tap count rising from 12 to 13 spawns one tap effect.
		// At 30 taps HP is set to 0.
		if( state.TapCount >= catchReleaseTap ) {
			Hp = 0;
		} else if( state.TapCount > tapCount ) {
			tapCount = state.TapCount;
			Singleton<EffectManager>.I.Create( EffectManager.Effect.StickinessTap, player.statusTransform );
		}
	}

	private void UpdateLifeTime()
	{
		//攻撃後のみ有効
		if( isAppealActionEnd == false ) {
			return;
		}

		//０は撃破できない
		if( lifeTime <= 0.0f ) {
			return;
		}

		lifeTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if( lifeTime <= 0.0f ) {
			Hp = 0;
		}
	}

	private void SetLifeTimer( float time )
	{
		lifeTime = time;
	}

	public override void OnStartCatchTarget( Character target )
	{
		base.OnStartCatchTarget( target );
		tapCount = 0;

		var state = target.StateContext.CurrentState as CharacterStatePredation;
		if( state != null ) {
			// Marks the held target's predation state as accepting taps.
			state.IsVallidTap = true;
		}
	}

	/// <summary>
	/// After the action ends, zeroes HP when nothing is held and no valid character's predation
	/// state refers to this slime or its first catch parameter.
	/// </summary>
	private void CheckDeath()
	{
		//攻撃実行中は親関係無し
		if( isAppealActionEnd == false ) {
			return;
		}

		//対象者が捕食状態じゃなければ死亡
		if( catchParams.Count <= 0 ) {
			return;
		}
		var catchParam = catchParams[0];
		if( catchParam == null ) {
			return;
		}
		if( catchParam.Characters.Count == 0 ) {
			foreach( var chara in Singleton<CharacterManager>.I.GetValidCharas() ) {
				if( chara == null ) {
					continue;
				}
				var state = chara.StateContext.CurrentState as CharacterStatePredation;
				if( state == null ) {
					continue;
				}
				if( state.PreyingObject == catchParam ||
					state.PreyingObject == this ) {
					return;
				}
			}
			Hp = 0;
		}
	}

	/// <summary>
	/// 死亡したとき地面に残らないためにに死亡前の位置に戻す
	/// </summary>
	public override void ResetDeathStartPosition()
	{
		// Null until the first LateUpdate, in which case nothing is moved.
		if( keepPosition != null ) {
			myTransform.position = keepPosition.Value;
		}
	}

	/// <summary>
	/// 直後に出したとき用
	/// </summary>
	public override void OnPopedEnemyAtPosition( Transform t )
	{
		if( t == null ) {
			return;
		}

		//移動先がキャラならターゲットセット
		catchTarget = t.gameObject.GetComponent<Character>();
		SetTargetObject( catchTarget );
	}

	/// <summary>
	/// ターゲット設定
	/// </summary>
	protected override void SetTargetObjectImpl( StageObject target )
	{
		base.SetTargetObjectImpl( target );
		// Only the first target becomes catchTarget, and the slime moves onto that target's
		// position.
		if( catchTarget == null ) {
			catchTarget = target as Character;
			if( catchTarget != null ) {
				myTransform.position = catchTarget.myTransform.position;
			}
		}
	}
}
