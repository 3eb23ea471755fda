/*
 * Implements a boss that builds up a damage score from double-sword parries and spear just guards
 * and raises a stun each time the score reaches its cap, for at most three stuns. It also runs two
 * skills: a pull-and-grab that marks nearby players with child marker objects, and a meteor drop
 * aimed only at characters in range. Start creates the damage-data parameters, builds eight
 * inactive markers and reads both skill ranges. The pull-and-grab runs in three steps:
 * SetupForceMovePolayer activates a marker on each in-range player, StartForceMovePlayer starts
 * the pull for each active marker, and CatchPlayer fires the grab at every active marker and then
 * deactivates them. OnActionEnd also deactivates the markers and restores the rotate speed.
 */
using UnityEngine;
using System.Collections.Generic;

//=============================================================================
//　エネミー定義（No.2856 / デルデイラ）
//=============================================================================
public class Monster_2856 : BossMonster
{
	#region Field declaration

	//=================================================================
	//!	const/static.
	//=================================================================

	// AIParameter.
	private const string				ParameterKey_DamageScore	= "DamageScore";	// グローバルで管理するダメージスコア.
	/// <summary>
	/// Once this count reaches StunCountMax, damage scoring stops entirely, so no further stuns can
	/// happen.
	/// </summary>
	private const string				ParameterKey_StunCount		= "StunCount";		// グローバルで管理するスタン回数.

	// AIMessage.
	private const string				AIMessageKye_StunStart		= "StunStart";		// スタン開始

	// DamageDataParamのメッセージ.
	private const string				DamageDataParamMessage_DoubleSwordParry				= "DoubleSwordParry";	// 双剣のパリィ	
	/// <summary>
	/// Start stores these strings on the two damage params, and GetDamageScore maps them back to a
	/// score.
	/// </summary>
	private const string				DamageDataParamMessage_SpearJustGuard				= "SpearJustGuard";		// 槍のURB

	// ダメージスコア.
	private const int					DamageScore_DoubleSwordParry			= 1;	// 双剣パリィ 
	/// <summary>
	/// Ten parries, five spear guards, or a mix such as four guards plus two parries (8 + 2) reach
	/// DamageScoreMax.
	/// </summary>
	private const int					DamageScore_SpearJustGuard				= 2;	// 槍のURB	
	private const int					DamageScoreMax							= 10;	// 最大スコア
	private const int					StunCountMax							= 3;	// スタン可能回数

	// DamageDataParamのキー.
	private enum eDamageDataParamKey
	{
		/// <summary>
		/// Each value is the index passed to SetupDamageDataParam and also the key matched in
		/// GetDamageScore.
		/// </summary>
		DoubleSwordParry = 0,	// 双剣パリィ	
		SpearJustGuard = 1,		// 槍のURB	
	}

	// Skill番号.
	private enum eSkillNoType{
		/// <summary>
		/// Start uses these skill numbers to look up the range of each skill.
		/// </summary>
		PlayersMeteo		= 6,	// 全プレイヤー隕石
		ForceMoveAndCatchPlayer	= 9,	// 引き寄せ＋グラ0
	}

	//=================================================================
	//!	メンバ変数.
	//=================================================================

	// 引き寄せ＋グラ0用.
	private Transform[] forceMoveAndCatchPlayerTransforms = new Transform[8];
	/// <summary>
	/// Both ranges start at 5 and are replaced in Start by the range of the matching skill number.
	/// </summary>
	private float		forceMoveAndCatchPlayerRange = 5f;

	// 隕石の範囲
	private float		meteoRange = 5f;

	// 対象処理用.	
	private float defaultRotateSpeed;

	#endregion

	/// <summary>
	/// Start
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// Read after base.Start so that OnActionEnd, and SetupRotateSpeed with a negative value,
		// can restore this speed.
		defaultRotateSpeed = this.RotateSpeed;

		// ダメージパラメータ設置.
		{
			// 双剣のパリィ	
			DamageDataParam param0 = SetupDamageDataParam( (int)eDamageDataParamKey.DoubleSwordParry );
			param0.SetWeaponType( Refer.WeaponType.DoubleSword );
			param0.SetSpecialActionType( Refer.SpecialActionType.Parry );
			param0.Message	= DamageDataParamMessage_DoubleSwordParry;

			// 槍のURB
			DamageDataParam param1 = SetupDamageDataParam( (int)eDamageDataParamKey.SpearJustGuard );	
			param1.SetWeaponType( Refer.WeaponType.Spear );
			param1.SetSpecialActionType( Refer.SpecialActionType.JustGuard );
			param1.Message	= DamageDataParamMessage_SpearJustGuard;
		}

		// 引き寄せ＋グラ0.
		{
			// The markers are parented to the boss, so they follow it until a skill moves them
			// onto players.
			Transform rootTransform = this.myTransform;

			for( int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; ++i )
			{
				// This produces the names ForceMoveAndCatchPlayer_pos_1 through _8. The effect
				// call in SetupForceMovePolayer passes target.name, so these names are what it
				// receives.
				var obj = new GameObject( string.Format( "ForceMoveAndCatchPlayer_pos_{0}", ( i + 1 ) ) );
				var transform = obj.transform;
				transform.parent = rootTransform;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;

				// Slot i is paired with the force-move parameter set up for index i on the next
				// line.
				forceMoveAndCatchPlayerTransforms[i] = obj.transform;

				// パラメータ.
				SetupForceMovePlayerParam( i );
			}

			// 無効化.
			InitForceMoveAndCatchPlayer();
		}

		// 範囲の取得.

		// 隕石の範囲.
		meteoRange = GetEnemySkillRangeWithEnemySkillNo( (int)eSkillNoType.PlayersMeteo );
		
		// 引き寄せの範囲.
		forceMoveAndCatchPlayerRange = GetEnemySkillRangeWithEnemySkillNo( (int)eSkillNoType.ForceMoveAndCatchPlayer );
	}

	/// <summary>
	/// 引き寄せ・グラ0処理、初期化.
	/// </summary>
	private void InitForceMoveAndCatchPlayer()
	{
		// Deactivates every marker. The later steps treat an active marker as one that holds a
		// player.
		for( int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; ++i )
		{
			forceMoveAndCatchPlayerTransforms[i].gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// 	影設置関数.
	/// </summary>
	protected override void SetupShadow()
	{
		// 影検索.
		if( this.shadows.Count == 0 )
		{
			// The bones are searched only while the shadow list is empty, so repeated setup calls
			// do not add the same shadows twice.
			string[]	rootbones = { "Root", "R_Weapon", "L_Weapon", "R_Leg", "L_Leg" };

			SearchShadows( rootbones, this.myTransform, ref this.shadows );
		}

		base.SetupShadow( 0.8f, false, false );
	}

	/// <summary>
	/// スキル終了時通知関数
	/// </summary>
	/// <param name="skill"></param>
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );

		// 引き寄せ・グラ0無効化.
		InitForceMoveAndCatchPlayer();

		// 通常移動速度に戻す.
		this.RotateSpeed = defaultRotateSpeed;
	}


	/// <summary>
	/// 走りモーション再生
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running deliberately plays the walk motion.
		base.PlayMotionWalk();
	}

	/// <summary>
	/// ダメージデータパラメーターのコールバック
	/// </summary>
	/// <param name="param"></param>
	public override void DamageDataParamCallBack( DamageDataParam param,DamageData damageData )
	{
		base.DamageDataParamCallBack( param, damageData );

		int stunCount = this.GetParameter<int>( ParameterKey_StunCount );

		// ダメージスコアに回数制限つける
		if( stunCount < StunCountMax )
		{
			// The score is added even when the param maps to 0, which leaves the total unchanged.
			AddParameterInt( ParameterKey_DamageScore, GetDamageScore( param ) );

			// ダメージスコアが最大を超えたらスタン処理.
			int damageScore = this.GetParameter<int>( ParameterKey_DamageScore );

			// Example: a score of 9 plus a spear guard (2) gives 11. That is at least 10, so the
			// score resets to 0 and the extra 1 is dropped. The stun count then goes up by one and
			// StunStart is sent to the AI.
			if( DamageScoreMax <= damageScore )
			{
				// リセット.
				this.SetParameter<int>( ParameterKey_DamageScore, 0 );

				// スタン回数追加.
				AddParameterInt( ParameterKey_StunCount, 1 );

				// AIメッセージ送信.
				OnMessageTrriger( AIMessageKye_StunStart );
			}
		}
	}

	//! ダメージスコアを取得.
	private int GetDamageScore( DamageDataParam param )
	{
		// A null message scores 0.
		if( param.Message != null )
		{
			// メッセージ文字列から処理をものを判別するためのスイッチ.
			Dictionary<string, int> switch_ = new Dictionary<string,int>(2)
			{
				{ DamageDataParamMessage_DoubleSwordParry, (int)eDamageDataParamKey.DoubleSwordParry },	// 双剣のパリィ
				{ DamageDataParamMessage_SpearJustGuard,   (int)eDamageDataParamKey.SpearJustGuard },	// 槍のURB	
			};

			int key;
			// A message that is not in the table also falls through and scores 0.
			if( switch_.TryGetValue( param.Message, out key ) )
			{
				switch( key )
				{
				case (int)eDamageDataParamKey.DoubleSwordParry:
					return DamageScore_DoubleSwordParry;
				case (int)eDamageDataParamKey.SpearJustGuard:
					return DamageScore_SpearJustGuard;
				}
			}
		}

		return 0;
	}

	//------------------------
	// ExceclBinに登録されているメソッド群.
	// onAnimationStart, onActionSkill, onTimeMonsterAttack の順番での実行.
	//------------------------

	/// <summary>
	/// 引き寄せ・グラ0パラメータ設定(onAnimationStart)
	/// </summary>
	/// <param name="args"></param>
	private void SetupForceMovePolayerOrdering( object[] args )
	{
		// The arguments must arrive as boxed floats in the order radius, degree, move speed; any
		// other type makes the cast throw.
		float radius	= (float)args[0];
		float degree	= (float)args[1];
		float moveSpeed	= (float)args[2];

		SetupForceMovePolayer( radius, degree, moveSpeed );
	}
	
	/// <summary>
	/// 引き寄せ・グラ0パラメータ設定(onAnimationStart)
	/// </summary>
	/// <param name="radius"></param>
	/// <param name="degree"></param>
	/// <param name="moveSpeed"></param>
	private void SetupForceMovePolayer( float radius, float degree, float moveSpeed )
	{
		// 初期化.
		InitForceMoveAndCatchPlayer();

		// プレイヤー存在確認.
		if( !Singleton<CharacterManager>.IsValid() )
		{
			return;
		}

		// ボスの周辺にいるプレイヤーに報告.
		float sqrDistance		= Mathf.Pow( forceMoveAndCatchPlayerRange, 2f );
		// Counts the markers used so far. It is also the force-move parameter index given to each
		// captured player.
		int numNumberOfPlayer	= 0;
		var friends				= Singleton<CharacterManager>.I.GetFriends();

		// Stops after eight players have been captured, because there is one marker per player.
		for( int i = 0; i < friends.Count && numNumberOfPlayer < forceMoveAndCatchPlayerTransforms.Length; ++i )
		{
			var player = friends[i] as Player;

			// Friends that are not a Player, or that are inactive, are skipped.
			if( player == null || player.gameObject.activeInHierarchy == false )
			{
				continue;
			}
			
			if( player.IsAppearing || player.IsReturning )
			{
				continue;
			}

			Vector3 playerDir = player.myTransform.position - myTransform.position;
			// Y is zeroed so only horizontal distance counts. Example: with a range of 5, a player
			// offset by 3 and 4 has a squared distance of 25. That is not greater than 25, so the
			// player is included.
			playerDir.y = 0.0f;

			// 範囲内に存在していない場合スルー.
			if( sqrDistance < playerDir.sqrMagnitude )
			{
				continue;
			}
			
			// Markers are filled from slot 0 in order, so the active ones always form a run
			// starting at slot 0.
			Transform target = forceMoveAndCatchPlayerTransforms[numNumberOfPlayer];
			target.gameObject.SetActive( true );

			// 座標一致
			target.position = player.myTransform.position;

			// 対象のプレイヤーパラメータ設定.
			SetForceMovePlayerParam( numNumberOfPlayer, radius, moveSpeed, degree, target );

			// エフェクトの再生.
			( (Character)this ).PlayEffect( 81414, target.name, Vector3.zero );

			++numNumberOfPlayer;
		}
	}

	/// <summary>
	/// 引き寄せ・グラ0開始(onActionSkill)
	/// </summary>
	private void StartForceMovePlayer()
	{
		// ボスの周辺にいるプレイヤーに報告.
		int numNumberOfPlayer = 0;
		// The markers were filled contiguously from slot 0, so the running counter equals the slot
		// index for each active marker.
		for( int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; ++i )
		{
			var target = forceMoveAndCatchPlayerTransforms[i];

			// 存在確認.
			if( target.gameObject.activeInHierarchy == false )
			{
				continue;
			}

			// 引き寄せ開始.
			StartForceMovePlayerParam( numNumberOfPlayer );
			++numNumberOfPlayer;
		}
	}

	/// <summary>
	/// グラ0の攻撃(onTimeMonsterAttack) 
	/// </summary>
	/// <param name="key"></param>
	private void CatchPlayer( int key )
	{
		// If there is no catch param, the method returns early and leaves the markers active until
		// OnActionEnd.
		var param = GetCatchParam( key );

		if( param == null )
		{
			return;
		}
		// The catch transform is moved onto each active marker, fires one hit there, and is then
		// put back at this saved position.
		Vector3 originPos = param.CatchTransform.position;

		// グラ0攻撃の座標を移動させながら当たり判定を出す.
		for( int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; ++i )
		{
			var target = forceMoveAndCatchPlayerTransforms[i];

			// 存在確認.
			if( target.gameObject.activeInHierarchy == false )
			{
				continue;
			}

			// 座標設定.
			param.CatchTransform.position = target.position;

			CatchParamOnse( key );
		}

		// 座標を元に戻す.
		param.CatchTransform.position = originPos;

		// 無効化.
		InitForceMoveAndCatchPlayer();
	}

	/// <summary>
	/// プレイヤーにだけ隕石を降らす(onTimeMonsterAttackDropBullet)
	/// </summary>
	protected override void MonsterDropBulletOrdering( object[] args )
	{
		// The seven arguments must arrive in this order and with these boxed types, or the casts
		// throw.
		int BulletType				= (int)args[0];
		float launchHeight			= (float)args[1];
		int driftRateType			= (int)args[2];
		float driftHeight			= (float)args[3];
		int gravityAccelerationType	= (int)args[4];
		float fallAllTime			= (float)args[5];
		int dropBone				= (int)args[6];

		float sqrDistance		= Mathf.Pow( meteoRange, 2f );
		var friends				= Singleton<CharacterManager>.I.GetFriends();

		// Unlike the pull skill, this loop has no cap. Non-Player friends are also targeted; only
		// Players that are appearing or returning are skipped.
		for( int i = 0; i < friends.Count; i++ )
		{
			Character chara = friends[i];

			// 存在確認.
			if( chara.gameObject.activeInHierarchy == false )
			{
				continue;
			}

			var player = chara as Player;

			// 場所移動してるプレイヤーはスルー.
			if( player != null && ( player.IsAppearing || player.IsReturning ) )
			{
				continue;
			}

			// ターゲットの場所と敵の場所
			Vector3 playerDir = chara.myTransform.position - myTransform.position;
			// Only horizontal distance is checked against meteoRange, using the same inclusive
			// squared comparison as the pull skill.
			playerDir.y = 0.0f;

			// 範囲内に存在していない場合スルー.
			if( sqrDistance < playerDir.sqrMagnitude )
			{
				continue;
			}

			//モンスター用隕石生成
			MonsterDropBullet( chara, BulletType, launchHeight, driftRateType, driftHeight, gravityAccelerationType, fallAllTime, dropBone );
		}
	}

	/// <summary>
	/// 移動速度設定
	/// </summary>
	private void SetupRotateSpeed( float speed )
	{
		// Zero counts as a valid speed; only a negative value restores the speed saved in Start.
		if( 0.0f <= speed )
		{
			this.RotateSpeed = speed;
		}
		else
		{
			this.RotateSpeed = defaultRotateSpeed;
		}
	}
}
