/*
 * Drives a boss that behaves as a moving tank when its AI type equals 1. In that case it starts
 * invulnerable and untargetable, shows a barrier effect, and pops three blade enemies fixed to its
 * centre, left and right joints. Each frame, UpdatePosition drives it straight ahead at a speed
 * read from a parameter while the local player is active. UpdateMove pushes opposing characters
 * out of a zone in front of it and keeps it at height zero. Blades it popped report their deaths
 * to OnDeadPopedEnemy, which counts a self-destruct parameter down and fires a trigger message at
 * zero. Other AI types act as a plain boss that rotates and keeps its base appear skill.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// M_2126 ブレードタンク
/// </summary>
public class Monster_2126 : BossMonster
{
	/// <summary>移動AIタイプかどうか(trueなら移動状態)</summary>
	private bool m_isMoveType;
	/// <summary>武器追加処理の待ち時間</summary>
	private float m_addWeaponWaitTime;

	/// <summary>移動AIタイプの値</summary>
	private static readonly int	MOVE_AI_TYPE			= 1;
	/// <summary>のこぎりPOPのクラスタID：クラスタ描画中のブレードを描画してる敵のクラスタID</summary>
	private static readonly int NOKOGIRI_CLUSTERID		= 2;
	/// <summary>のこぎりPOPのキー：本体</summary>
	private static readonly int NOKOGIRI_C_KEY_ID		= 3;
	/// <summary>のこぎりPOPの接続ルート名：本体</summary>
	private static readonly string NOKORIGI_CENTER_ROOT	= "Blade_pos_C";
	/// <summary>のこぎりPOPのキー：左</summary>
	private static readonly int NOKOGIRI_L_KEY_ID		= 4;
	/// <summary>のこぎりPOPの接続ルート名：左</summary>
	private static readonly string NOKORIGI_LEFT_ROOT	= "Blade_pos_L";
	/// <summary>のこぎりPOPのキー：右</summary>
	private static readonly int NOKOGIRI_R_KEY_ID		= 5;
	/// <summary>のこぎりPOPの接続ルート名：右</summary>
	private static readonly string	NOKORIGI_RIGHT_ROOT	= "Blade_pos_R";
	/// <summary>パラメタのキー：自爆数</summary>
	private static readonly string	KEY_SELF_DESTRUCT_COUNT	= "key_self_destruct_count";
	/// <summary>パラメタのキー：武器POP待ち時間の有無</summary>
	private static readonly string	KEY_WEAPON_WAIT	= "key_weapon_wait";
	/// <summary>パラメタのキー：移動速度</summary>
	private static readonly string	KEY_MOVE_SPEED	= "key_move_speed";
	/// <summary>メッセージの値：自爆</summary>
	private static readonly string	MESSAGE_SELF_DESTRUCT = "OnSelfDestruct";

	// スピードアップ判定モーションのリスト取得
	public override string[] GetSpeedUpMotionNameList()
	{
		// Builds a new array on every call from fixed motion-list indices 8, 9, 10, 11 and 18, so
		// adding a speed-up motion means adding its index here.
		return new string[]
		{
			GetMotionNameWithMotionList( 8 ),		// 移動：ARアタック中
			GetMotionNameWithMotionList( 9 ),		// 移動：ARアタック終了
			GetMotionNameWithMotionList( 10 ),		// 被ダメージからRUN
			GetMotionNameWithMotionList( 11 ),		// 移動：レイジアタック中
			GetMotionNameWithMotionList( 18 ),		// 移動：レイジアタック終了
		};
	}

	/// <summary>
	/// 初期設定：影
	/// </summary>
	protected override void SetupShadow()
	{
		// The shadow joints are searched only on the first call; later calls reuse the filled list
		// and only reattach the shadows with the value 1.5.
		if( shadows.Count == 0 )
		{
			string[] shadowNames = { "Root", "Tank" };
			// 影オブジェクトを取得
			SearchShadows( shadowNames, myTransform, ref shadows );
		}

		// 影を取り付け
		base.SetupShadow( 1.5f );
	}

	/// <summary>
	/// EnemyAI用便利機能：EnemyAIからアクションナイで呼び出されるGameObjectの名前の配列.
	/// </summary>
	private string[] execActionObjectName = new string[]{
		"SetHitMode",
		"PopEnemyParamDeath",
		"SetWeaponAddWaitTime",
		"SetNoDamage",
		"SetBarrierEffet",
		"PopEnemyWithPopEnemyParam",
		"SetPopEnemyParamOrdering",
		"SetPopEnemyParamTransformOrdering",
	};

	/// <summary>
	/// Returns the same instance-held array on every call; among its names are the private
	/// SetWeaponAddWaitTime and SetBarrierEffet defined in this class.
	/// </summary>
	public override string[] ForceExecActionObjectName(){ return execActionObjectName; }

	protected override void Start()
	{
		// The AI type is read before base.Start, so the move-type setup below runs ahead of the
		// base initialisation; UpdateMove, UpdatePosition, IsEnableRotate and
		// GetEnemySkillId_Appear all branch on this flag.
		m_isMoveType = ( MonsterAi == MOVE_AI_TYPE );

		if ( m_isMoveType )
		{
			IsNoDamage = true;
			IsTargetable = false;

			// バリアをはっておく
			SetBarrierEffet( true );

			// ブレードタンク本体に武器をつけておく
			SetTankWeapon( NOKOGIRI_C_KEY_ID, NOKOGIRI_CLUSTERID, NOKORIGI_CENTER_ROOT );
			// Each blade gets its own key (3, 4 and 5), so their pop parameters stay separate,
			// while all three share cluster id 2 and differ only in the joint they attach to.
			SetTankWeapon( NOKOGIRI_L_KEY_ID, NOKOGIRI_CLUSTERID, NOKORIGI_LEFT_ROOT );
			SetTankWeapon( NOKOGIRI_R_KEY_ID, NOKOGIRI_CLUSTERID, NOKORIGI_RIGHT_ROOT );
		}

		base.Start();
	}

	// ビヘイビア作成
	public override void SetupBehaviour()
	{
		// The attack-speed behaviour is created after the base behaviours and is stored in
		// behaviourAtkSpeed.
		base.SetupBehaviour();
		// アタックスピード
		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
	}

	public override void PlayMotionIdleStun()
	{
		// A stun reuses the normal idle motion, so this boss has no separate stun idle.
		PlayMotionIdle();
	}

	protected override void Update()
	{
		base.Update();

		// 移動タイプの更新
		UpdateMove();

		// 武器追加POPの待ち時間加算
		if ( 0.0f < m_addWeaponWaitTime )
		{
			// The countdown uses 3D delta time. For example, a wait of 1.0 at 0.016 per frame
			// reaches zero after about 63 frames. The outer check stops decrements once the value
			// is non-positive, so only the frame that crosses zero clears the flag.
			m_addWeaponWaitTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if ( m_addWeaponWaitTime <= 0.0f )
			{
				// のこぎり追加POPの待ち情報オフ
				SetParameterBool( KEY_WEAPON_WAIT, false );
			}
		}
	}

	/// <summary>
	/// 移動タイプの更新
	/// </summary>
	private void UpdateMove()
	{
		if( !m_isMoveType )
		{
			return;
		}

		// Nothing is pushed or snapped while the stage isn't playing, while the tank is dead or
		// while it is bound.
		if( !Singleton<StageManager>.I.IsPlaying() )
		{
			return;
		}

		//死んだら移動しない
		if ( IsDead() )
		{
			return;
		}
		//拘束状態は移動や回転出来ない
		if ( IsBindStatus() )
		{
			return;
		}

		// 押し出し処理
		List<Character> charas	= Singleton<CharacterManager>.I.GetValidCharas();
		// Characters on the tank's own team and those without a CharacterController are skipped,
		// because the push goes through CharacterController.Move.
		for ( int charaIdx = 0; charaIdx < charas.Count; ++charaIdx )
		{
			Character chara = charas[ charaIdx ];

			// 同じチームはチェックしない
			if ( chara.TeamID == TeamID )
			{
				continue;
			}

			// CharacterController が無いとチェックしない
			if ( chara.characterController == null )
			{
				continue;
			}

			// ブレードタンク自体の前方に基準線を置き
			// キャラクターとの位置関係をチェックして
			// 基準線より前にいる場合はその距離だけ押し出してあげる
			Vector3 tankRayStartPos		= myTransform.position + myTransform.forward * GetRadius() * 2.0f;
			// This is the offset from a reference point two radii ahead of the tank's centre to
			// the character's centre, flattened to the ground plane together with the right
			// vector.
			Vector3 tankRayVec			= chara.GetCenterPosition() - tankRayStartPos;
			tankRayVec.y				= 0.0f;
			Vector3 tankRight			= myTransform.right;
			tankRight.y					= 0.0f;

			// With both vectors flat, only the y of the cross product is non-zero, and it equals
			// minus the forward distance past the line times the length of right. A negative y
			// therefore means the character is beyond the reference line, and that character is
			// skipped.
			Vector3 crossResult			= Vector3.Cross( tankRight, tankRayVec );

			if ( crossResult.y < 0.0f )
			{
				continue;
			}

			// This is the cross magnitude divided by the length of right, which gives the distance
			// behind the line. Worked example: radius 1, tank at the origin facing +Z, so the line
			// is at z=2. A character at (0.5, 0, 1.5) gives sideLen 0.5 and a distance of 0.5, so
			// it is pushed.
			float dotTankRayLen		= Mathf.Sqrt( crossResult.sqrMagnitude / tankRight.sqrMagnitude );
			float sideLen			= Mathf.Abs( Vector3.Dot( tankRight.normalized, tankRayVec ) );

			// タンクの幅の外側や本体より後ろにいる場合は押し出さない
			if ( sideLen > GetRadius() || dotTankRayLen > GetRadius() * 2.0f )
			{
				continue;
			}

			// Moving forward by exactly that distance places the character on the reference line.
			// In the example, it ends at z=2.
			chara.characterController.Move( myTransform.forward * dotTankRayLen );
			continue;

		}

		// 地上以外は進ませない
		Vector3 pos	= myTransform.position;
		// y is forced to 0 on every frame that passes the guards above, whatever the motion or
		// pushing did.
		pos.y		= 0.0f;
		myTransform.position	= pos;
	}

	/// <summary>
	/// モーションの進行を伴った位置を更新する
	/// </summary>
	public override void UpdatePosition()
	{
		// Both fields are set before base.UpdatePosition runs. The speed is read as an int
		// parameter, so it only takes whole values.
		if ( m_isMoveType )
		{
			// 移動可能な状態なら前方へ移動する
			if( IsMoveState() )
			{
				MoveDirection	= myTransform.forward;
				MoveSpeed		= this.GetParameter<int>( KEY_MOVE_SPEED );
			}
			// それ以外は停止しておく
			else
			{
				MoveDirection	= Vector3.zero;
				MoveSpeed		= 0.0f;
			}
		}
		base.UpdatePosition();
	}

	/// <summary>
	/// 移動固有状態かどうか判定
	/// </summary>
	/// <returns>trueなら移動固有状態</returns>
	private bool IsMoveState()
	{
		// The tank advances only while the stage is playing and the local character is a living
		// Player that is not resurrecting, appearing or returning. Any other case stops it in
		// place.
		if( !Singleton<StageManager>.I.IsPlaying() )
		{
			return false;
		}

		// The cast yields null when the local character is not a Player, and that also stops the
		// tank.
		Player player = Singleton<CharacterManager>.I.myChara as Player;

		if( player == null || player.IsDead() || player.IsResurrection() )
		{
			return false;
		}

		if( player.IsAppearing || player.IsReturning )
		{
			return false;
		}
 
		return true;
	}

	/// <summary>
	/// 向く判定をするか？（falseにすると自動で向かない）
	/// </summary>
	/// <returns><c>true</c>なら向く, <c>false</c>なら向かない</returns>
	protected override bool IsEnableRotate()
	{
		// The move type never turns automatically, so it keeps its current heading and drives
		// straight along it.
		if( m_isMoveType )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 登場時スキルのIDを取得 
	/// </summary>
	/// <returns>登場時スキルのID</returns>
	public override int GetEnemySkillId_Appear()
	{
		if( m_isMoveType )
		{
			// 移動タイプなら登場モーションは特殊で演出を持たない
			return 0;
		}

		return base.GetEnemySkillId_Appear();
	}

	/// <summary>
	/// POPした敵が死んだ際のコールバック
	/// </summary>
	public override void OnDeadPopedEnemy()
	{
		// POPした敵が死んだ際に自爆カウントをさげ

		// カウント0なら自爆開始
		int selfDestructCount	= this.GetParameter<int>( KEY_SELF_DESTRUCT_COUNT );
		// A count already at 0 is left untouched, so the trigger fires once, on the step from 1 to
		// 0. For example, a count of 3 fires on the third blade death.
		if ( 0 < selfDestructCount )
		{
			// カウントダウンして
			--selfDestructCount;
			this.SetParameter<int>( KEY_SELF_DESTRUCT_COUNT, selfDestructCount );

			// カウント0になったら自爆開始
			if( selfDestructCount == 0 )
			{
				OnMessageTrriger( MESSAGE_SELF_DESTRUCT );
			}
		}
	}

	/// <summary>
	/// 武器POPのタイミングをひっぱれるように設定
	/// </summary>
	/// <param name="waitTime">Wait time.</param>
	private void SetWeaponAddWaitTime( float waitTime )
	{
		// Any positive wait raises the weapon-wait flag at once. Zero or a negative value clears
		// the flag immediately, and Update then does no countdown.
		m_addWeaponWaitTime	= waitTime;
		SetParameterBool( KEY_WEAPON_WAIT, 0.0f < m_addWeaponWaitTime );
	}

	/// <summary>
	/// バリアエフェクト
	/// </summary>
	/// <param name="isVisible"></param>
	private void SetBarrierEffet( bool isVisible )
	{
		// The effect is always stopped, then replayed at the Root joint only for true. So false
		// hides the barrier and true restarts it.
		StopEffect( 15520 );

		// バリアを使う？
		if( isVisible )
		{
			PlayEffect( 15520, "Root", Vector3.zero );
		}
	}

	/// <summary>
	/// ブレードタンクの武器を設定
	/// </summary>
	/// <param name="key">キー</param>
	/// <param name="clusterId">クラスタID</param>
	/// <param name="root">接続ジョイントの名前</param>
	private void SetTankWeapon( int key, int clusterId, string root )
	{
		// キーに指定のクラスタIDを割り当て
		SetupPopEnemyParam( key, clusterId );

		// キーに指定の接続ジョイントを設定
		SetPopEnemyParamTransform( key, root );

		// POPする
		PopEnemyWithPopEnemyParam( key );
	}
}
